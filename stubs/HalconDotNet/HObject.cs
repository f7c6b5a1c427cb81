// Stand-in for MVTec HALCON's iconic objects (HalconDotNet): images, regions and contours, with
// only the members this project calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace HalconDotNet
{
    public class HObject : IDisposable
    {
        /// <summary>
        /// Always true in this stub, so even a newly constructed HObject or an empty HXLDCont
        /// counts as initialized; in HalconDotNet a default-constructed object is uninitialized.
        /// </summary>
        public virtual bool IsInitialized() => true;
        public void Dispose() { }
    }

    /// <summary>A grey-value image, stored row by row.</summary>
    public class HImage : HObject
    {
        internal int width, height;
        internal double[] data;

        public HImage(string type, int width, int height)
        {
            this.width = width;
            this.height = height;
            data = new double[width * height];
        }

        /// <summary>Reads an image file; the grey value is the luminance.</summary>
        public HImage(string fileName)
        {
            using (Bitmap bitmap = new Bitmap(fileName))
            {
                width = bitmap.Width;
                height = bitmap.Height;
                data = new double[width * height];
                for (int r = 0; r < height; r++)
                    for (int c = 0; c < width; c++)
                    {
                        Color p = bitmap.GetPixel(c, r);
                        data[r * width + c] = 0.299 * p.R + 0.587 * p.G + 0.114 * p.B;
                    }
            }
        }

        public void GetImageSize(out int width, out int height)
        {
            width = this.width;
            height = this.height;
        }

        internal HImage Copy()
        {
            HImage copy = (HImage)MemberwiseClone();
            copy.data = (double[])data.Clone();
            return copy;
        }

        /// <summary>Outside the image, the nearest border pixel's grey value.</summary>
        internal double this[int row, int column] =>
            data[Math.Max(0, Math.Min(height - 1, row)) * width + Math.Max(0, Math.Min(width - 1, column))];
    }

    /// <summary>A set of pixels (X is the column, Y the row).</summary>
    public class HRegion : HObject
    {
        internal HashSet<Point> pixels;

        /// <summary>An uninitialized region.</summary>
        public HRegion() { }

        /// <summary>The rectangle from (row1, column1) to (row2, column2), both included.</summary>
        public HRegion(double row1, double column1, double row2, double column2)
        {
            pixels = new HashSet<Point>();
            for (int r = (int)Math.Round(row1); r <= Math.Round(row2); r++)
                for (int c = (int)Math.Round(column1); c <= Math.Round(column2); c++)
                    pixels.Add(new Point(c, r));
        }

        public override bool IsInitialized() => pixels != null;

        /// <summary>
        /// Ignores type and always fills the region; HALCON's paint_region can also paint only the
        /// margin.
        /// </summary>
        public HImage PaintRegion(HImage image, double grey, string type)
        {
            HImage result = image.Copy();
            foreach (Point p in pixels.Where(p => p.X >= 0 && p.Y >= 0 && p.X < image.width && p.Y < image.height))
                result.data[p.Y * image.width + p.X] = grey;
            return result;
        }

        public int TestRegionPoint(double row, double column) =>
            pixels.Contains(new Point((int)Math.Round(column), (int)Math.Round(row))) ? 1 : 0;

        public int AreaCenter(out double row, out double column)
        {
            int n = Math.Max(1, pixels.Count);
            row = pixels.Sum(p => (double)p.Y) / n;
            column = pixels.Sum(p => (double)p.X) / n;
            return pixels.Count;
        }

        public HRegion Union2(HRegion region) => new HRegion { pixels = new HashSet<Point>(pixels.Concat(region.pixels)) };
    }

    /// <summary>A list of contours, each a polyline (X is the column, Y the row).</summary>
    public class HXLDCont : HObject
    {
        internal List<PointF[]> contours = new List<PointF[]>();

        public HXLDCont() { }
        public HXLDCont(HTuple rows, HTuple cols) { Add(rows.ToDArr(), cols.ToDArr()); }

        void Add(double[] rows, double[] cols) =>
            contours.Add(rows.Select((r, i) => new PointF((float)cols[i], (float)r)).ToArray());

        public void GenEmptyObj() => contours.Clear();
        public HXLDCont ConcatObj(HXLDCont objects) => new HXLDCont { contours = contours.Concat(objects.contours).ToList() };

        public void GenContourPolygonXld(HTuple rows, HTuple cols)
        {
            contours.Clear();
            Add(rows.ToDArr(), cols.ToDArr());
        }

        public void GenRectangle2ContourXld(double row, double column, double phi, double length1, double length2)
        {
            double cos = Math.Cos(phi), sin = Math.Sin(phi);
            int[] a = { 1, -1, -1, 1, 1 }, b = { 1, 1, -1, -1, 1 };
            contours.Clear();
            Add(a.Select((x, i) => row - x * length1 * sin - b[i] * length2 * cos).ToArray(),
                a.Select((x, i) => column + x * length1 * cos - b[i] * length2 * sin).ToArray());
        }

        public void GenCrossContourXld(HTuple rows, HTuple cols, HTuple size, HTuple angle)
        {
            contours.Clear();
            double h = size.D / 2, cos = Math.Cos(angle.D), sin = Math.Sin(angle.D);
            for (int i = 0; i < rows.Length; i++)
            {
                double r = rows[i].D, c = cols[i].D;
                Add(new[] { r + h * sin, r - h * sin }, new[] { c - h * cos, c + h * cos });
                Add(new[] { r + h * cos, r - h * cos }, new[] { c + h * sin, c - h * sin });
            }
        }

        public HXLDCont AffineTransContourXld(HHomMat2D homMat2D) => new HXLDCont
        {
            contours = contours.Select(cont => cont.Select(p =>
            {
                double row = homMat2D.AffineTransPoint2d(p.Y, p.X, out double col);
                return new PointF((float)col, (float)row);
            }).ToArray()).ToList()
        };

        /// <summary>
        /// Orthogonal least squares, reweighted by "tukey"; begin and end are the first and last
        /// points projected onto the line nr·row + nc·col = dist.
        /// </summary>
        public void FitLineContourXld(string algorithm, int maxNumPoints, int clippingEndPoints, int iterations, double clippingFactor,
            out double rowBegin, out double colBegin, out double rowEnd, out double colEnd, out double nr, out double nc, out double dist)
        {
            PointF[] p = contours.SelectMany(x => x).ToArray();
            if (p.Length < 2)
                throw new ArgumentException("fit_line_contour_xld: fewer than two points");
            double[] w = p.Select(x => 1.0).ToArray(), res = new double[p.Length];
            for (int it = 0; ; it++)
            {
                double sw = w.Sum(), mr = 0, mc = 0, srr = 0, scc = 0, src = 0;
                for (int i = 0; i < p.Length; i++) { mr += w[i] * p[i].Y / sw; mc += w[i] * p[i].X / sw; }
                for (int i = 0; i < p.Length; i++)
                {
                    double dr = p[i].Y - mr, dc = p[i].X - mc;
                    srr += w[i] * dr * dr; scc += w[i] * dc * dc; src += w[i] * dr * dc;
                }
                double theta = 0.5 * Math.Atan2(2 * src, scc - srr);
                nr = Math.Cos(theta);
                nc = -Math.Sin(theta);
                dist = nr * mr + nc * mc;
                for (int i = 0; i < p.Length; i++) res[i] = nr * p[i].Y + nc * p[i].X - dist;
                double[] abs = res.Select(x => Math.Abs(x)).OrderBy(x => x).ToArray();
                double clip = clippingFactor * abs[abs.Length / 2] / 0.6745;
                if (algorithm != "tukey" || it >= iterations || clip == 0) break;
                for (int i = 0; i < p.Length; i++)
                    w[i] = Math.Abs(res[i]) < clip ? Math.Pow(1 - res[i] * res[i] / (clip * clip), 2) : 0;
            }
            int last = p.Length - 1;
            rowBegin = p[0].Y - res[0] * nr;
            colBegin = p[0].X - res[0] * nc;
            rowEnd = p[last].Y - res[last] * nr;
            colEnd = p[last].X - res[last] * nc;
        }
    }
}
