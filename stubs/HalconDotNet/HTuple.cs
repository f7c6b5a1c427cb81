// Stand-in for MVTec HALCON's .NET interface (HalconDotNet), which no registry serves: only the
// members this project calls, written from their callers. Points are (row, column); angles are in
// radians, counter-clockwise with rows growing downward.
using System;
using System.Collections.Generic;
using System.Linq;

namespace HalconDotNet
{
    /// <summary>A tuple of doubles, ints and strings.</summary>
    public class HTuple
    {
        internal List<object> items = new List<object>();

        public HTuple() { }
        public HTuple(double[] values) { items.AddRange(values.Cast<object>()); }
        public HTuple(int value) { items.Add(value); }
        public HTuple(double value) { items.Add(value); }
        public HTuple(string value) { items.Add(value); }
        public HTuple(HTuple tuple) { items.AddRange(tuple.items); }
        HTuple(IEnumerable<object> values) { items.AddRange(values); }

        public static implicit operator HTuple(int value) => new HTuple(value);
        public static implicit operator HTuple(double value) => new HTuple(value);
        public static implicit operator HTuple(string value) => new HTuple(value);
        public static implicit operator HTuple(double[] values) => new HTuple(values);
        public static explicit operator int(HTuple tuple) => tuple.I;
        public static explicit operator double(HTuple tuple) => tuple.D;
        public static explicit operator string(HTuple tuple) => (string)tuple.items[0];

        public HTuple this[int index] => new HTuple(new[] { items[index] });
        public int Length => items.Count;
        public double D => Convert.ToDouble(items[0]);
        public int I => Convert.ToInt32(items[0]);
        public double[] DArr => ToDArr();
        public double[] ToDArr() => items.Select(o => Convert.ToDouble(o)).ToArray();
        public int TupleLength() => items.Count;
        public void Append(HTuple tuple) => items.AddRange(tuple.items);

        public HTuple TupleAbs() => new HTuple(ToDArr().Select(d => Math.Abs(d)).ToArray());
        public HTuple TupleRad() => new HTuple(ToDArr().Select(d => d * Math.PI / 180).ToArray());
        public HTuple TupleMax() => new HTuple(ToDArr().Max());
        public HTuple TupleMin() => new HTuple(ToDArr().Min());
        /// <summary>The indices that sort the tuple ascending.</summary>
        public HTuple TupleSortIndex()
        {
            double[] values = ToDArr();
            return new HTuple(Enumerable.Range(0, values.Length).OrderBy(i => values[i]).Cast<object>());
        }
        public HTuple TupleSelect(HTuple index) => new HTuple(index.items.Select(i => items[Convert.ToInt32(i)]));
        public HTuple TupleEqual(HTuple tuple) => new HTuple(items.SequenceEqual(tuple.items) ? 1 : 0);
        /// <summary>
        /// Only the first element of each tuple is tested. HALCON's TupleOr works element by
        /// element.
        /// </summary>
        public HTuple TupleOr(HTuple tuple) => new HTuple(I != 0 || tuple.I != 0 ? 1 : 0);
        /// <summary>
        /// Only the first elements are added and any others are dropped. HALCON's HTuple addition
        /// works element by element.
        /// </summary>
        public static HTuple operator +(HTuple a, HTuple b) => new HTuple(a.D + b.D);
        public override string ToString() => string.Join(", ", items);
    }
}
