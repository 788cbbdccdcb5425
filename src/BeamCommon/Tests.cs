/*
 * Runs statistical tests on a numeric series with the Extreme.Mathematics linear regression model:
 * seasonal OCSB-style tests and KPSS stationarity statistics. Each OCSB variant builds a dependent
 * column of seasonally and simply differenced values plus lagged regressor columns. It fits a
 * least squares model and compares the t-statistic of parameter 2 with OCSBCriticalValues for the
 * given seasonality. OCSB3 and OCSB4 first drop lag columns by p-value before reading that
 * statistic. The KPSS overloads fit a model with no regressor columns, then combine partial sums
 * of its residuals with a Bartlett-weighted long-run variance; all methods are static and share no
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Extreme.Mathematics;
using Extreme.Statistics;

namespace BeamCommon
{
    public class Tests
    {
        /// <summary>
        /// Gives the critical value as a smooth curve in seasonality s: log(s) is shifted, fed into
        /// the exponential of a quadratic, then scaled and offset. For s = 12, logS ≈ 1.719, the
        /// exponent ≈ -0.667 and the result ≈ -1.803. The scaled exponential is negative and the
        /// offset is negative, so the threshold is always below zero.
        /// </summary>
        private static double OCSBCriticalValues(int seasonality)
        {
            double logS = Math.Log(seasonality) - 0.7656451;
            return -0.2937411 * Math.Exp(-0.2850853 * logS - 0.05983644 * Math.Pow(logS, 2)) - 1.652202;
        }

        /// <summary>
        /// Canova and Hansen OCSB test : http://en.wikipedia.org/wiki/Canova%E2%80%93Hansen_test
        /// </summary>
        public static bool OCSB(NumericalVariable y, int seasonality)
        {
            int seasonalFitOrder = 3; // number of dummy variables
            // With three lag columns the deepest view starts at the_start - seasonality - 4, which
            // this offset makes index 0; for seasonality 12, the_start is 16.
            int the_start = seasonality + 1 + seasonalFitOrder; // Because of seasonal differences

            NumericalVariable[] ytStar = new NumericalVariable[seasonalFitOrder + 2];

            NumericalVariable Yt = (NumericalVariable)y.CreateView(the_start, y.Length); // Y_t, Y_t-1, Y_t-2, ...
            NumericalVariable Yt1 = (NumericalVariable)y.CreateView(the_start - 1, y.Length - 1);
            NumericalVariable Yt_s = (NumericalVariable)y.CreateView(the_start - seasonality, y.Length - seasonality);
            NumericalVariable Yt1_s = (NumericalVariable)y.CreateView(the_start - seasonality - 1, y.Length - seasonality - 1);

            // Dependent series: the seasonal difference of the first difference, (y_t - y_{t-s}) -
            // (y_{t-1} - y_{t-s-1}), aligned on index the_start.
            NumericalVariable s_YT = Yt - Yt_s - (Yt1 - Yt1_s);

            // Create ∆ytStar filters
            NumericalVariable YT1 = Yt1 - Yt1_s;
            // Regressor 0 is the seasonal difference one step back, and regressor 1 is the first
            // difference s steps back. With the intercept at parameter 0, Parameters[2] read at
            // the end is the coefficient of regressor 1.
            ytStar[0] = YT1;
            ytStar[1] = Yt_s - Yt1_s; // y (t−s) − y (t−s−1)

            NumericalVariable last = YT1;
            // Each pass takes the seasonal difference one step further back and subtracts it from
            // the previous one, so ytStar[2], [3] and [4] hold the dependent series lagged 1, 2
            // and 3 steps.
            for (int k = 1; k <= seasonalFitOrder; k++)
            {
                NumericalVariable YT2 = (NumericalVariable)y.CreateView(the_start - k - 1, y.Length - k - 1);
                NumericalVariable YT2_s = (NumericalVariable)y.CreateView(the_start - seasonality - k - 1, y.Length - seasonality - k - 1);

                var self = YT2 - YT2_s;

                ytStar[k + 1] = last - self;              
                last = self;
            }

            LinearRegressionModel model = new LinearRegressionModel(s_YT, ytStar);

            model.Compute();

            // Criteria : the t-stat of the parameter of the seasonal lag
            var serr = Vector.Sqrt(model.GetCovarianceMatrix().GetDiagonal());

            // A negative variance on the covariance diagonal turns its square root into NaN, which
            // makes the sum NaN. This is only logged and execution continues, so term_s may be
            // NaN, and then the comparison below returns false.
            if (double.IsNaN(Vector.Sum(serr)))
            {
                Console.WriteLine("Oh MY this data set ha a negative value in the diagonal of the Covariance Matrix");
            }

            var term_s = model.Parameters[2].Value / serr[2];            
            // True when the t-statistic is at or above the negative threshold.
            return term_s >= OCSBCriticalValues(seasonality);
        }

        /// <summary>
        /// Canova and Hansen OCSB test : http://en.wikipedia.org/wiki/Canova%E2%80%93Hansen_test
        /// </summary>
        public static bool OCSB(double[] y, int seasonality)
        {
            int seasonalFitOrder = 3; // number of dummy variables
            int the_start = seasonality + 1 + seasonalFitOrder; // Because of seasonal differences

            NumericalVariable[] ytStar = new NumericalVariable[seasonalFitOrder + 2];

            // Every sequence below takes exactly length elements from a different start, so each
            // Zip pairs values of the same time index. For 40 points and seasonality 12, length is
            // 24 and Yt, Yt1, Yt_s and Yt1_s start at 16, 15, 4 and 3.
            int length = y.Length - the_start;
            // These are deferred LINQ queries: each Zip that uses one enumerates it again, and
            // only ToArray materialises the values.
            var Yt = y.Skip(the_start).Take(length);
            var Yt1 = y.Skip(the_start - 1).Take(length);
            var Yt_s = y.Skip(the_start - seasonality).Take(length);
            var Yt1_s = y.Skip(the_start - seasonality - 1).Take(length);

            // Create ∆ytStar filters
            var YT1 = Yt1.Zip(Yt1_s, (yt, yt_1) => yt - yt_1);

            // Same dependent series as the view overload, built as (Yt - Yt_s) - YT1.
            var s_YT = Yt.Zip(Yt_s, (yt, yt_1) => yt - yt_1).Zip(YT1, (yt, yt_1) => yt - yt_1);
            var first_term_s = Yt_s.Zip(Yt1_s, (yt, yt_1) => yt - yt_1);

            var last = YT1;
            ytStar[0] = new NumericalVariable(last.ToArray());
            ytStar[1] = new NumericalVariable(first_term_s.ToArray());


            // Same lag construction as the view overload. Each new column is copied to an array at
            // once, then last moves to the current seasonal difference for the next step.
            for (int k = 1; k <= seasonalFitOrder; k++)
            {
                // For k = 3 the seasonal start becomes the_start - seasonality - 4 = 0, the first
                // element of y.
                var YT2 = y.Skip(the_start - k - 1).Take(length);
                var YT2_s = y.Skip(the_start - seasonality - k - 1).Take(length);

                var valuesOfTheSelf = YT2.Zip(YT2_s, (yt, yt_1) => yt - yt_1);

                ytStar[k + 1] = new NumericalVariable(last.Zip(valuesOfTheSelf, (yt, yt_1) => yt - yt_1).ToArray());
                last = valuesOfTheSelf;
            }

            LinearRegressionModel model = new LinearRegressionModel(new NumericalVariable(s_YT.ToArray()), ytStar);

            model.Compute();

            // Criteria : the t-stat of the parameter of the seasonal lag
            var serr = Vector.Sqrt(model.GetCovarianceMatrix().GetDiagonal());

            if (double.IsNaN(Vector.Sum(serr)))
            {
                Console.WriteLine("Oh MY this data set ha a negative value in the diagonal of the Covariance Matrix");
            }

            var term_s = model.Parameters[2].Value / serr[2];
            return term_s >= OCSBCriticalValues(seasonality);
        }

        public static bool OCSB2(double[] y, int seasonality)
        {
            int seasonalFitOrder = 3; // number of dummy variables

            // Working on the reversed series keeps the newest observation at index 0 of every
            // derived sequence. Take(length) therefore trims the oldest values, so columns of
            // different lengths line up, and each column is reversed back into time order.
            var tReversed = y.Reverse();
            var simpleLagReversed = tReversed.Skip(1);
            // Element j is y[n-1-j] - y[n-2-j], the first difference ending at the j-th newest
            // point.
            var simpleDiff = simpleLagReversed.Zip(tReversed, (lagged, real) => real - lagged);

            var seasonalLagReversed = tReversed.Skip(seasonality);
            var seasonalDiff = seasonalLagReversed.Zip(tReversed, (lagged, real) => real - lagged);

            // Shifting by seasonality gives the first difference s steps earlier. Subtracting it
            // from simpleDiff yields the seasonal difference of the first difference, used as the
            // dependent series.
            var simpleLagDiff = simpleDiff.Skip(seasonality);

            var simpleLagSeasonalLag = simpleLagDiff.Zip(simpleDiff, (lagged, real) => real - lagged);

            // Six columns: the two regressors of OCSB, dependent lags 1 to 3, and a final
            // dependent lag of s steps.
            NumericalVariable[] ytStar = new NumericalVariable[seasonalFitOrder + 3];
            // The dependent sequence has n - 1 - s values, so n - 2s - 1 is exactly what remains
            // after skipping seasonality more for the last column. For n = 40 and s = 12 this is
            // 15.
            var length = y.Length - seasonality - seasonality - 1;

            var s_YT = new NumericalVariable(simpleLagSeasonalLag.Take(length).Reverse().ToArray());

            // Skip(1) lags the seasonal difference by one step.
            ytStar[0] = new NumericalVariable(seasonalDiff.Skip(1).Take(length).Reverse().ToArray());

            ytStar[1] = new NumericalVariable(simpleLagDiff.Take(length).Reverse().ToArray());

            for (int i = 1; i <= seasonalFitOrder; i++)
            {
                ytStar[i + 1] = new NumericalVariable(simpleLagSeasonalLag.Skip(i).Take(length).Reverse().ToArray());
            }

            ytStar[ytStar.Length - 1] = new NumericalVariable(simpleLagSeasonalLag.Skip(seasonality).Take(length).Reverse().ToArray());

            LinearRegressionModel model = new LinearRegressionModel(s_YT, ytStar);

            model.Compute();

            // Criteria : the t-stat of the parameter of the seasonal lag
            var serr = Vector.Sqrt(model.GetCovarianceMatrix().GetDiagonal());

            if (double.IsNaN(Vector.Sum(serr)))
            {
                Console.WriteLine("Oh MY this data set ha a negative value in the diagonal of the Covariance Matrix");
            }

            var term_s = model.Parameters[2].Value / serr[2];
            return term_s >= OCSBCriticalValues(seasonality);
        }

        public static bool OCSB3(double[] y, int seasonality)
        {
            int seasonalFitOrder = 3; // number of dummy variables

            var tReversed = y.Reverse();
            var simpleLagReversed = tReversed.Skip(1);
            var simpleDiff = simpleLagReversed.Zip(tReversed, (lagged, real) => real - lagged);

            var seasonalLagReversed = tReversed.Skip(seasonality);
            var seasonalDiff = seasonalLagReversed.Zip(tReversed, (lagged, real) => real - lagged);

            var simpleLagDiff = simpleDiff.Skip(seasonality);

            var simpleLagSeasonalLag = simpleLagDiff.Zip(simpleDiff, (lagged, real) => real - lagged);

            NumericalVariable[] ytStar = new NumericalVariable[seasonalFitOrder + 3];
            var length = y.Length - seasonality - seasonality - 1;

            var s_YT = new NumericalVariable(simpleLagSeasonalLag.Take(length).Reverse().ToArray());

            ytStar[0] = new NumericalVariable(seasonalDiff.Skip(1).Take(length).Reverse().ToArray());

            ytStar[1] = new NumericalVariable(simpleLagDiff.Take(length).Reverse().ToArray());

            for (int i = 1; i <= seasonalFitOrder; i++)
            {
                ytStar[i + 1] = new NumericalVariable(simpleLagSeasonalLag.Skip(i).Take(length).Reverse().ToArray());
            }

            ytStar[ytStar.Length - 1] = new NumericalVariable(simpleLagSeasonalLag.Skip(seasonality).Take(length).Reverse().ToArray());

            // Backward elimination: up to three fits, each dropping the last column, and the model
            // left after the loop is the one tested. The loop body runs at least once, so model is
            // not null afterwards.
            LinearRegressionModel model = null;

            bool firstTime = true;

            for (int removed = 0; removed < seasonalFitOrder; removed++)
            {
                // Remove last
                var idx = seasonalFitOrder + 3 - removed - 1;

                // idx runs 5, 4, 3, so the fits use the first 6, 5 and 4 columns.
                model = new LinearRegressionModel(s_YT, ytStar.Take(idx + 1).ToArray());
                model.Compute();

                // Until this branch settles, the p-value at Parameters[idx] is compared with the
                // smallest of the 3 - removed parameters before it; when both exceed 0.05,
                // elimination stops.
                if (firstTime)
                {
                    var lastRemovedPvalue = model.Parameters[idx].PValue;

                    var minPvalue = 100d;
                    for (int i = 0; i < seasonalFitOrder - removed; i++)
                    {
                        minPvalue = Math.Min(model.Parameters[idx - 1 - i].PValue, minPvalue);
                    }

                    if (lastRemovedPvalue > 0.05 && minPvalue > 0.05)
                    {
                        break;
                    }
                    else if (lastRemovedPvalue > minPvalue)
                    {
                        // Moves column idx down one slot, so the next fit, which drops index idx,
                        // keeps it and discards the column it overwrote.
                        ytStar[idx - 1] = ytStar[idx];
                    }
                    else
                    {
                        // From here on only the stop test below is applied.
                        firstTime = false;
                    }
                }
                else
                {
                    var minPvalue = 100d;
                    for (int i = 0; i < seasonalFitOrder - removed; i++)
                    {
                        // Stops once every p-value from Parameters[idx] down to Parameters[idx - 2
                        // + removed] exceeds 0.05.
                        minPvalue = Math.Min(model.Parameters[idx - i].PValue, minPvalue);
                    }

                    if (minPvalue > 0.05)
                    {
                        break;
                    }
                }
            }


            // Criteria : the t-stat of the parameter of the seasonal lag
            var serr = Vector.Sqrt(model.GetCovarianceMatrix().GetDiagonal());

            if (double.IsNaN(Vector.Sum(serr)))
            {
                Console.WriteLine("Oh MY this data set ha a negative value in the diagonal of the Covariance Matrix");
            }

            var term_s = model.Parameters[2].Value / serr[2];
            return term_s >= OCSBCriticalValues(seasonality);
        }

        public static bool OCSB4(double[] y, int seasonality)
        {
            int seasonalFitOrder = 3; // number of dummy variables

            var tReversed = y.Reverse();
            var simpleLagReversed = tReversed.Skip(1);
            var simpleDiff = simpleLagReversed.Zip(tReversed, (lagged, real) => real - lagged);

            var seasonalLagReversed = tReversed.Skip(seasonality);
            var seasonalDiff = seasonalLagReversed.Zip(tReversed, (lagged, real) => real - lagged);

            var simpleLagDiff = simpleDiff.Skip(seasonality);

            var simpleLagSeasonalLag = simpleLagDiff.Zip(simpleDiff, (lagged, real) => real - lagged);

            NumericalVariable[] ytStar = new NumericalVariable[seasonalFitOrder + 3];
            var length = y.Length - seasonality - seasonality - 1;

            var s_YT = new NumericalVariable(simpleLagSeasonalLag.Take(length).Reverse().ToArray());

            ytStar[0] = new NumericalVariable(seasonalDiff.Skip(1).Take(length).Reverse().ToArray());

            ytStar[1] = new NumericalVariable(simpleLagDiff.Take(length).Reverse().ToArray());

            for (int i = 1; i <= seasonalFitOrder; i++)
            {
                ytStar[i + 1] = new NumericalVariable(simpleLagSeasonalLag.Skip(i).Take(length).Reverse().ToArray());
            }

            ytStar[ytStar.Length - 1] = new NumericalVariable(simpleLagSeasonalLag.Skip(seasonality).Take(length).Reverse().ToArray());

            LinearRegressionModel model = null;

            double maxPvalue = 0d;

            int removed = 0;

            // Each pass fits the current columns and drops the lag column with the largest p-value
            // unless that p-value is at most 0.05. ytStar shrinks by one per pass, so Take(idx +
            // 1) always takes the whole array. If all three passes remove a column, the loop ends
            // without refitting, so model holds the third pass's fit.
            for (removed = 0; removed < seasonalFitOrder; removed++)
            {
                // Remove last
                var idx = seasonalFitOrder + 2 + 1 - removed - 1;

                model = new LinearRegressionModel(s_YT, ytStar.Take(idx + 1).ToArray());
                model.Compute();

                // Removal never uses this value: if no p-value exceeds 0, including when all are
                // NaN, maxPvalue stays 0 and the loop breaks first.
                int loser = 1000;

                maxPvalue = 0d;
                for (int i = 0; i < seasonalFitOrder + 1 - removed; i++)
                {                    
                    // Parameters[idx - i + 1] pairs with column idx - i because parameter 0 is the
                    // intercept. The scan reaches down only to column 2, so columns 0 and 1 are
                    // never removed and Parameters[2] keeps meaning the same column.
                    var pvalue = model.Parameters[idx - i + 1].PValue;
                    if (maxPvalue < pvalue)
                    {
                        maxPvalue = pvalue;
                        loser = idx - i;
                    }
                }

                if (maxPvalue <= 0.05)
                {
                    break;
                }

                // Remove loser
                ytStar = ytStar.Where((nv, idx2) => idx2 != loser).ToArray();
            }

            // Criteria : the t-stat of the parameter of the seasonal lag
            var serr = Vector.Sqrt(model.GetCovarianceMatrix().GetDiagonal());

            if (double.IsNaN(Vector.Sum(serr)))
            {
                Console.WriteLine("Oh MY this data set ha a negative value in the diagonal of the Covariance Matrix");
            }

            var term_s = model.Parameters[2].Value / serr[2];
            return term_s >= OCSBCriticalValues(seasonality);
        }        

        /// <summary>
        /// Takes residuals of a fit with no regressor columns. Their partial sums give the
        /// numerator, the sum of S_t² over T². The denominator is the residual variance plus
        /// Bartlett-weighted autocovariances.
        /// </summary>
        public static double KPSS(NumericalVariable x)
        {
            int T = x.Length;

            LinearRegressionModel model = new LinearRegressionModel(x, new NumericalVariable[0]);
            model.Compute();

            Vector E = model.Residuals;

            Vector cumE = Vector.CumulativeSum(E);

            double p1 = Vector.Pow(cumE, 2).Sum() / ((double)T * T);
            double p2 = Vector.Pow(E, 2).Sum() / T;

            // Lag truncation is floor(3√T / 13): T = 100 gives 2, and any T below 19 gives 0,
            // which skips the autocovariance loop.
            int l = (int)((3 * Math.Sqrt(T)) / 13);

            double p3 = 0;
            for (int i = 1; i <= l; i++)
            {
                // Pairs e_{t+i} with e_t over the T - i overlapping terms.
                var sum = E.Skip(i).Zip(E, (value, lagged) => value * lagged).Sum();
                // Bartlett weight: for l = 2 the lags get 2/3 and 1/3.
                sum *= (1 - (i / (l + 1.0)));
                p3 += sum;
            }

            // Multiplying by 2 counts each autocovariance for both positive and negative lags
            // before dividing by T.
            p3 = p3 * 2 / x.Length;

            p2 += p3;

            return p1 / p2;
        }

        public static double KPSS(double[] x)
        {
            int T = x.Length;

            LinearRegressionModel model = new LinearRegressionModel(new NumericalVariable(x), new NumericalVariable[0]);
            // Unlike the NumericalVariable overload, this one disables Standardize before fitting;
            // the statistic is otherwise computed the same way.
            model.Standardize = false;
            model.Compute();

            Vector E = model.Residuals;

            Vector cumE = Vector.CumulativeSum(E);

            double p1 = Vector.Pow(cumE, 2).Sum() / ((double)T * T);
            double p2 = Vector.Pow(E, 2).Sum() / T;

            int l = (int)((3 * Math.Sqrt(T)) / 13);

            double p3 = 0;
            for (int i = 1; i <= l; i++)
            {
                var sum = E.Skip(i).Zip(E, (value, lagged) => value * lagged).Sum();
                sum *= (1 - (i / (l + 1.0)));
                p3 += sum;
            }

            p3 = p3 * 2 / x.Length;

            p2 += p3;

            return p1 / p2;
        }

        public static double KPSS(IEnumerable<double> x)
        {
            // The sequence is copied to an array once, so it is enumerated a single time.
            var v = new NumericalVariable(x.ToArray());

            int T = v.Length;

            LinearRegressionModel model = new LinearRegressionModel(v, new NumericalVariable[0]);
            // Standardize is turned off only for a model without independent variables, matching
            // the empty regressor array passed above.
            if(model.IndependentVariables.Count == 0)
            {
                model.Standardize = false;
            }
            model.Compute();

            Vector E = model.Residuals;

            Vector cumE = Vector.CumulativeSum(E);

            double p1 = Vector.Pow(cumE, 2).Sum() / ((double)T * T);
            double p2 = Vector.Pow(E, 2).Sum() / T;

            int l = (int)((3 * Math.Sqrt(T)) / 13);

            double p3 = 0;
            for (int i = 1; i <= l; i++)
            {
                var sum = E.Skip(i).Zip(E, (value, lagged) => value * lagged).Sum();
                sum *= (1 - (i / (l + 1.0)));
                p3 += sum;
            }

            p3 = p3 * 2 / T;

            p2 += p3;

            return p1 / p2;
        }
    }
}
