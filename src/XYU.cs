using System;
using System.Drawing;

namespace ZenviNo
{
    /// <summary>
    /// 位置：X 为列，Y 为行，U 为角度(弧度)
    /// </summary>
    [Serializable()]
    public class XYU
    {
        public PointF Point;
        public double U;
    }
}
