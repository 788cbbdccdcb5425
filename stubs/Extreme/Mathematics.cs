// Stand-in for Extreme.Mathematics (a commercial library that no registry here serves):
// only the members that BeamCommon calls, with the work handed on to MathNet.Numerics.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;

namespace Extreme.Mathematics
{
    public class Vector : IEnumerable<double>
    {
        private readonly Vector<double> values;

        internal Vector(Vector<double> values)
        {
            this.values = values;
        }

        public double this[int index]
        {
            get { return values[index]; }
        }

        public static Vector Sqrt(Vector vector)
        {
            return new Vector(vector.values.PointwiseSqrt());
        }

        public static double Sum(Vector vector)
        {
            return vector.values.Sum();
        }

        public static Vector Pow(Vector vector, double exponent)
        {
            return new Vector(vector.values.PointwisePower(exponent));
        }

        public static Vector CumulativeSum(Vector vector)
        {
            var sums = vector.values.ToArray();
            for (int i = 1; i < sums.Length; i++)
            {
                sums[i] += sums[i - 1];
            }
            return new Vector(Vector<double>.Build.DenseOfArray(sums));
        }

        public IEnumerator<double> GetEnumerator()
        {
            return values.Enumerate().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Matrix
    {
        private readonly Matrix<double> values;

        internal Matrix(Matrix<double> values)
        {
            this.values = values;
        }

        public Vector GetDiagonal()
        {
            return new Vector(values.Diagonal());
        }
    }
}
