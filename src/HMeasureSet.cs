/*
 * Builds arrows as contours: for each coordinate index it adds a two-point shaft polyline and a
 * three-point head.
 */
using HalconDotNet;

namespace ZenviNo
{
    /// <summary>
    /// 测量辅助图形
    /// </summary>
    public static class HMeasureSet
    {
        /// <summary>
        /// 生成箭头：每对点一条从起点到终点的轴线，终点处一个长 headLength、宽 headWidth 的箭头
        /// </summary>
        public static void GenArrowContourXld(out HXLDCont arrow, HTuple row1, HTuple column1, HTuple row2, HTuple column2, HTuple headLength, HTuple headWidth)
        {
            arrow = new HXLDCont();
            for (int i = 0; i < row1.Length; i++)
            {
                double r1 = row1[i].D, c1 = column1[i].D, r2 = row2[i].D, c2 = column2[i].D;
                double length = HMisc.DistancePp(r1, c1, r2, c2);
                // (dr, dc) is the unit direction from start to end; the head corners lie l back
                // along it and w (half the width) to either side, e.g. a rightward arrow with a 10
                // by 6 head gets (r2+3, c2-10) and (r2-3, c2-10).
                double dr = (r2 - r1) / length, dc = (c2 - c1) / length, l = headLength.D, w = headWidth.D / 2;
                HXLDCont shaft = new HXLDCont(), head = new HXLDCont();
                shaft.GenContourPolygonXld(new HTuple(new[] { r1, r2 }), new HTuple(new[] { c1, c2 }));
                head.GenContourPolygonXld(new HTuple(new[] { r2 - l * dr + w * dc, r2, r2 - l * dr - w * dc }),
                                          new HTuple(new[] { c2 - l * dc - w * dr, c2, c2 - l * dc + w * dr }));
                // The length of row1 sets the arrow count, and one head size serves every arrow.
                arrow = arrow.ConcatObj(shaft).ConcatObj(head);
            }
        }
    }
}
