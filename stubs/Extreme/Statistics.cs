// Stand-in for Extreme.Statistics (a commercial library that no registry here serves):
// only the members that BeamCommon calls, with the work handed on to MathNet.Numerics.
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.LinearAlgebra;

namespace Extreme.Statistics
{
    public class NumericalVariable
    {
        private readonly double[] values;

        public NumericalVariable(double[] values)
        {
            this.values = values;
        }

        public int Length
        {
            get { return values.Length; }
        }

        internal double[] Values
        {
            get { return values; }
        }

        /// <summary>
        /// The values from start up to end (exclusive)
        /// </summary>
        public NumericalVariable CreateView(int start, int end)
        {
            return new NumericalVariable(values.Skip(start).Take(end - start).ToArray());
        }

        public static NumericalVariable operator -(NumericalVariable a, NumericalVariable b)
        {
            return new NumericalVariable(a.values.Zip(b.values, (x, y) => x - y).ToArray());
        }
    }

    public class Parameter
    {
        private readonly double value;
        private readonly double pValue;

        internal Parameter(double value, double pValue)
        {
            this.value = value;
            this.pValue = pValue;
        }

        public double Value
        {
            get { return value; }
        }

        /// <summary>
        /// Two-sided p-value of the parameter's t statistic
        /// </summary>
        public double PValue
        {
            get { return pValue; }
        }
    }

    /// <summary>
    /// Ordinary least squares with a constant term: Parameters[0] is the constant,
    /// Parameters[k + 1] belongs to the k-th independent variable.
    /// </summary>
    public class LinearRegressionModel
    {
        private readonly NumericalVariable dependent;
        private readonly List<NumericalVariable> independents;
        private bool standardize = true;
        private Parameter[] parameters;
        private Mathematics.Vector residuals;
        private Mathematics.Matrix covariance;

        public LinearRegressionModel(NumericalVariable dependentVariable, NumericalVariable[] independentVariables)
        {
            dependent = dependentVariable;
            independents = independentVariables.ToList();
        }

        public List<NumericalVariable> IndependentVariables
        {
            get { return independents; }
        }

        /// <summary>
        /// Only kept: nothing that the model computes depends on it.
        /// </summary>
        public bool Standardize
        {
            get { return standardize; }
            set { standardize = value; }
        }

        public Parameter[] Parameters
        {
            get { return parameters; }
        }

        public Mathematics.Vector Residuals
        {
            get { return residuals; }
        }

        public Mathematics.Matrix GetCovarianceMatrix()
        {
            return covariance;
        }

        public void Compute()
        {
            int n = dependent.Length;
            int p = independents.Count + 1;
            var X = Matrix<double>.Build.Dense(n, p, (i, j) => j == 0 ? 1.0 : independents[j - 1].Values[i]);
            var y = Vector<double>.Build.DenseOfArray(dependent.Values);

            var inverse = X.TransposeThisAndMultiply(X).Inverse();
            var beta = inverse * X.TransposeThisAndMultiply(y);
            var e = y - X * beta;
            double freedom = n - p;
            var cov = inverse * (e.DotProduct(e) / freedom);

            parameters = new Parameter[p];
            for (int i = 0; i < p; i++)
            {
                double t = beta[i] / Math.Sqrt(cov[i, i]);
                parameters[i] = new Parameter(beta[i], 2 * StudentT.CDF(0, 1, freedom, -Math.Abs(t)));
            }
            residuals = new Mathematics.Vector(e);
            covariance = new Mathematics.Matrix(cov);
        }
    }
}
