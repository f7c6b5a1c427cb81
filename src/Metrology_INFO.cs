/*
 * Serializable value type of caliper settings; assigning it copies the numbers, but both HTuple
 * fields still refer to the same tuples.
 */
using HalconDotNet;
using System;

namespace ZenviNo
{
    /// <summary>
    /// 测量参数
    /// </summary>
    [Serializable()]
    public struct Metrology_INFO
    {
        public double Length1, Length2, Threshold, MeasureDis;
        /// <summary>
        /// 提取点的顺序
        /// </summary>
        public int PointsOrder;
        public HTuple ParamName, ParamValue;
    }
}
