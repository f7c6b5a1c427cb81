/*
 * Serializable value holder for a position and an angle; the parameterless constructor leaves X, Y
 * and Phi at zero.
 */
using System;

namespace ZenviNo
{
    /// <summary>
    /// 坐标：列、行、角度
    /// </summary>
    [Serializable()]
    public class Coordinate_INFO
    {
        public double X, Y, Phi;

        public Coordinate_INFO() { }

        public Coordinate_INFO(double x, double y, double phi)
        {
            X = x;
            Y = y;
            Phi = phi;
        }
    }
}
