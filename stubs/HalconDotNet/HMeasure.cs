// Stand-in for MVTec HALCON's 1D measuring and metrology model (HalconDotNet): only the members
// this project calls, written from their callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace HalconDotNet
{
    /// <summary>A rectangular measure region; edges are searched along its phi axis.</summary>
    public class HMeasure : IDisposable
    {
        double row, column, phi, length1, length2;

        /// <summary>
        /// This stub only stores the rectangle: width, height and interpolation are ignored and
        /// sampling always rounds to the nearest pixel, whereas HALCON's gen_measure_rectangle2
        /// honours the chosen interpolation mode.
        /// </summary>
        public void GenMeasureRectangle2(double row, double column, double phi, double length1, double length2, int width, int height, string interpolation)
        {
            (this.row, this.column, this.phi, this.length1, this.length2) = (row, column, phi, length1, length2);
        }

        /// <summary>Edges are the extrema of the smoothed profile's derivative along phi; "positive" is dark to light.</summary>
        public void MeasurePos(HImage image, double sigma, double threshold, string transition, string select,
            out HTuple rowEdge, out HTuple columnEdge, out HTuple amplitude, out HTuple distance)
        {
            double sin = Math.Sin(phi), cos = Math.Cos(phi);
            int n = (int)(2 * length1) + 1, across = (int)length2, k = Math.Max(1, (int)Math.Ceiling(3 * sigma));
            double[] profile = new double[n], smooth = new double[n], d = new double[n];
            for (int i = 0; i < n; i++)
            {
                double t = i - length1;
                for (int j = -across; j <= across; j++)
                    profile[i] += image[(int)Math.Round(row - t * sin - j * cos), (int)Math.Round(column + t * cos - j * sin)] / (2 * across + 1);
            }
            double[] gauss = Enumerable.Range(-k, 2 * k + 1).Select(x => Math.Exp(-x * x / (2 * sigma * sigma))).ToArray();
            double weight = gauss.Sum();
            for (int i = 0; i < n; i++)
                for (int x = -k; x <= k; x++)
                    smooth[i] += profile[Math.Max(0, Math.Min(n - 1, i + x))] * gauss[x + k] / weight;
            for (int i = 1; i < n - 1; i++)
                d[i] = (smooth[i + 1] - smooth[i - 1]) / 2;
            List<double> rows = new List<double>(), cols = new List<double>(), amps = new List<double>();
            for (int i = 1; i < n - 1; i++)
            {
                double a = Math.Abs(d[i]), left = Math.Abs(d[i - 1]), right = Math.Abs(d[i + 1]);
                if (a < threshold || a < left || a <= right || (transition == "positive" && d[i] < 0) || (transition == "negative" && d[i] > 0))
                    continue;
                double t = i - length1 + 0.5 * (left - right) / (left - 2 * a + right);
                rows.Add(row - t * sin);
                cols.Add(column + t * cos);
                amps.Add(d[i]);
            }
            int first = select == "last" ? Math.Max(0, rows.Count - 1) : 0;
            int count = select == "all" ? rows.Count : Math.Min(1, rows.Count);
            double[] r = rows.Skip(first).Take(count).ToArray(), c = cols.Skip(first).Take(count).ToArray();
            rowEdge = new HTuple(r);
            columnEdge = new HTuple(c);
            amplitude = new HTuple(amps.Skip(first).Take(count).ToArray());
            distance = new HTuple(Enumerable.Range(1, Math.Max(0, count - 1)).Select(i => HMisc.DistancePp(r[i - 1], c[i - 1], r[i], c[i])).ToArray());
        }

        /// <summary>
        /// Does nothing in this stub, while the Dispose of HalconDotNet frees the measure handle.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>A metrology model holding one line.</summary>
    public class HMetrologyModel : IDisposable
    {
        double[] line;
        double length1, length2, sigma, threshold, measureDistance = 10, minScore = 0.7;
        string transition = "all", select = "all";
        HXLDCont measures = new HXLDCont();
        HTuple rows = new HTuple(), cols = new HTuple(), result = new HTuple();

        /// <summary>
        /// Always returns index 0 and replaces the single stored line, whereas HALCON adds a
        /// further object and returns its new index; generic names other than transition, select
        /// and distance are ignored.
        /// </summary>
        public int AddMetrologyObjectGeneric(string shape, HTuple shapeParam, double measureLength1, double measureLength2,
            double measureSigma, double measureThreshold, HTuple genParamName, HTuple genParamValue)
        {
            line = shapeParam.ToDArr();
            length1 = measureLength1;
            length2 = measureLength2;
            sigma = measureSigma;
            threshold = measureThreshold;
            for (int i = 0; i < genParamName.Length; i++)
            {
                string name = (string)genParamName[i];
                if (name == "measure_transition") transition = (string)genParamValue[i];
                else if (name == "measure_select") select = (string)genParamValue[i];
                else if (name == "measure_distance") measureDistance = genParamValue[i].D;
            }
            return 0;
        }

        /// <summary>
        /// Only min_score takes effect and index is ignored; HALCON sets any valid object parameter
        /// on the given object.
        /// </summary>
        public void SetMetrologyObjectParam(int index, string genParamName, double genParamValue)
        {
            if (genParamName == "min_score")
                minScore = genParamValue;
        }

        /// <summary>
        /// "uniform" keeps the polarity with more points; the line is a result when at least
        /// min_score of the regions gave a point within 3.5 pixels of it.
        /// </summary>
        public void ApplyMetrologyModel(HImage image)
        {
            double angle = HMisc.AngleLx(line[0], line[1], line[2], line[3]), length = HMisc.DistancePp(line[0], line[1], line[2], line[3]);
            int n = (int)(length / measureDistance) + 1;
            List<int> owner = new List<int>();
            measures = new HXLDCont();
            rows = new HTuple();
            cols = new HTuple();
            result = new HTuple();
            foreach (string polarity in transition == "uniform" ? new[] { "positive", "negative" } : new[] { transition })
            {
                HXLDCont regions = new HXLDCont();
                HTuple r = new HTuple(), c = new HTuple();
                List<int> o = new List<int>();
                for (int i = 0; i < n; i++)
                {
                    double t = (length - (n - 1) * measureDistance) / 2 + i * measureDistance;
                    double row = line[0] - t * Math.Sin(angle), col = line[1] + t * Math.Cos(angle);
                    HXLDCont rectangle = new HXLDCont();
                    rectangle.GenRectangle2ContourXld(row, col, angle - Math.PI / 2, length1, length2);
                    regions = regions.ConcatObj(rectangle);
                    HMeasure measure = new HMeasure();
                    measure.GenMeasureRectangle2(row, col, angle - Math.PI / 2, length1, length2, image.width, image.height, "nearest_neighbor");
                    measure.MeasurePos(image, sigma, threshold, polarity, select, out HTuple er, out HTuple ec, out _, out _);
                    r.Append(er);
                    c.Append(ec);
                    o.AddRange(Enumerable.Repeat(i, er.Length));
                }
                if (r.Length >= rows.Length)
                {
                    measures = regions;
                    rows = r;
                    cols = c;
                    owner = o;
                }
            }
            if (rows.Length < 2)
                return;
            new HXLDCont(rows, cols).FitLineContourXld("tukey", -1, 0, 5, 2, out _, out _, out _, out _, out double nr, out double nc, out double dist);
            double score = owner.Where((o, i) => Math.Abs(nr * rows[i].D + nc * cols[i].D - dist) <= 3.5).Distinct().Count() / (double)n;
            if (score < minScore)
                return;
            foreach (int i in new[] { 0, 2 })
            {
                double e = nr * line[i] + nc * line[i + 1] - dist;
                result.Append(new HTuple(new[] { line[i] - e * nr, line[i + 1] - e * nc }));
            }
        }

        /// <summary>
        /// Ignores index and transition and returns the regions and points of the last applied run.
        /// </summary>
        public HXLDCont GetMetrologyObjectMeasures(string index, string transition, out HTuple row, out HTuple column)
        {
            row = rows;
            column = cols;
            return measures;
        }

        /// <summary>[row_begin, col_begin, row_end, col_end], or empty when no line was fitted.</summary>
        public HTuple GetMetrologyObjectResult(string index, string instance, string genParamName, string genParamValue) => result;

        public void Dispose() { }
    }
}
