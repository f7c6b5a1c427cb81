// Stand-in for MVTec HALCON's 2D transforms and operators (HalconDotNet): only the members this
// project calls, written from their callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace HalconDotNet
{
    /// <summary>
    /// A 2D affine matrix [a b c; d e f] on points (px, py), identity when new. A rotation by phi is
    /// [cos -sin; sin cos].
    /// </summary>
    public class HHomMat2D
    {
        double[] m = { 1, 0, 0, 0, 1, 0 };

        static HHomMat2D Multiply(double[] a, double[] b) => new HHomMat2D
        {
            m = new[] { a[0] * b[0] + a[1] * b[3], a[0] * b[1] + a[1] * b[4], a[0] * b[2] + a[1] * b[5] + a[2],
                        a[3] * b[0] + a[4] * b[3], a[3] * b[1] + a[4] * b[4], a[3] * b[2] + a[4] * b[5] + a[5] }
        };
        static double[] Rotation(double phi) => new[] { Math.Cos(phi), -Math.Sin(phi), 0, Math.Sin(phi), Math.Cos(phi), 0 };
        static double[] Translation(double tx, double ty) => new[] { 1, 0, tx, 0, 1, ty };

        public HHomMat2D HomMat2dRotateLocal(double phi) => Multiply(m, Rotation(phi));
        public HHomMat2D HomMat2dTranslateLocal(double tx, double ty) => Multiply(m, Translation(tx, ty));
        public HHomMat2D HomMat2dTranslate(double tx, double ty) => Multiply(Translation(tx, ty), m);

        /// <summary>Sets this matrix to the rigid move of (row1, column1, angle1) onto (row2, column2, angle2).</summary>
        public void VectorAngleToRigid(double row1, double column1, double angle1, double row2, double column2, double angle2) =>
            m = Multiply(Multiply(Translation(row2, column2), Rotation(angle2 - angle1)).m, Translation(-row1, -column1)).m;

        public double AffineTransPoint2d(double px, double py, out double qy)
        {
            qy = m[3] * px + m[4] * py + m[5];
            return m[0] * px + m[1] * py + m[2];
        }

        /// <summary>Maps a region; each target pixel is looked up through the inverse, so no holes.</summary>
        public HRegion AffineTransRegion(HRegion region, string interpolation)
        {
            double det = m[0] * m[4] - m[1] * m[3];
            HHomMat2D inverse = new HHomMat2D { m = new[] { m[4] / det, -m[1] / det, 0, -m[3] / det, m[0] / det, 0 } };
            inverse.m[2] = -(inverse.m[0] * m[2] + inverse.m[1] * m[5]);
            inverse.m[5] = -(inverse.m[3] * m[2] + inverse.m[4] * m[5]);
            List<PointF> mapped = region.pixels.Select(p =>
            {
                double row = AffineTransPoint2d(p.Y, p.X, out double col);
                return new PointF((float)col, (float)row);
            }).ToList();
            HRegion result = new HRegion { pixels = new HashSet<Point>() };
            if (mapped.Count == 0)
                return result;
            int top = (int)mapped.Min(p => p.Y) - 1, bottom = (int)mapped.Max(p => p.Y) + 1;
            int left = (int)mapped.Min(p => p.X) - 1, right = (int)mapped.Max(p => p.X) + 1;
            for (int r = top; r <= bottom; r++)
                for (int c = left; c <= right; c++)
                {
                    double sr = inverse.AffineTransPoint2d(r, c, out double sc);
                    if (region.pixels.Contains(new Point((int)Math.Round(sc), (int)Math.Round(sr))))
                        result.pixels.Add(new Point(c, r));
                }
            return result;
        }
    }

    public class HMisc
    {
        public static double AngleLx(double row1, double column1, double row2, double column2) => Math.Atan2(-(row2 - row1), column2 - column1);
        public static double DistancePp(double row1, double column1, double row2, double column2) =>
            Math.Sqrt((row2 - row1) * (row2 - row1) + (column2 - column1) * (column2 - column1));
    }

    public class HOperatorSet
    {
        public static void TupleSortIndex(HTuple tuple, out HTuple sortedIndex) => sortedIndex = tuple.TupleSortIndex();
        public static void AngleLx(HTuple row1, HTuple column1, HTuple row2, HTuple column2, out HTuple angle) =>
            angle = HMisc.AngleLx(row1.D, column1.D, row2.D, column2.D);
    }
}
