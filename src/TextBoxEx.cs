/*
 * Read-only text box whose Value reads and writes Text, mirroring the Value of NumericUpDownEx.
 */
using System.Windows.Forms;

namespace ZenviNo
{
    /// <summary>
    /// 以 Value 读写文字的只读 TextBox
    /// </summary>
    public class TextBoxEx : TextBox
    {
        public TextBoxEx()
        {
            ReadOnly = true;
        }

        public string Value
        {
            get { return Text; }
            set { Text = value; }
        }
    }
}
