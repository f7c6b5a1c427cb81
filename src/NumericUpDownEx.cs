/*
 * Gives NumericUpDown a double Value, with a range of ±100000 and three decimals.
 */
using System.Windows.Forms;

namespace ZenviNo
{
    /// <summary>
    /// 以 double 读写数值的 NumericUpDown
    /// </summary>
    public class NumericUpDownEx : NumericUpDown
    {
        public NumericUpDownEx()
        {
            Minimum = -100000;
            Maximum = 100000;
            DecimalPlaces = 3;
        }

        public new double Value
        {
            get { return (double)base.Value; }
            // A value outside ±100000 makes the base setter throw.
            set { base.Value = (decimal)value; }
        }
    }
}
