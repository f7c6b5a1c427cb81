/*
 * Stores a line by the row and column of its start and end, and derives its angle, midpoint and
 * normal angle on each read, so they follow any change to the endpoints.
 */
using HalconDotNet;
using System;

namespace ZenviNo
{
    /// <summary>
    /// 直线：起点行列、终点行列
    /// </summary>
    [Serializable()]
    public class Line_INFO
    {
        public double StartY, StartX, EndY, EndX;

        public Line_INFO() { }

        public Line_INFO(double startY, double startX, double endY, double endX)
        {
            StartY = startY;
            StartX = startX;
            EndY = endY;
            EndX = endX;
        }

        /// <summary>
        /// 直线角度
        /// </summary>
        public double Phi => HMisc.AngleLx(StartY, StartX, EndY, EndX);
        /// <summary>
        /// e.g. start (0, 0) and end (10, 20) give MidY 5 and MidX 10.
        /// </summary>
        public double MidY => (StartY + EndY) / 2;
        public double MidX => (StartX + EndX) / 2;
        /// <summary>
        /// 法线角度
        /// </summary>
        public double Nx => Phi - Math.PI / 2;
    }
}
