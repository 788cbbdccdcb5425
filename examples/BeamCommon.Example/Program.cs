/*
 * Builds a two-level monthly learning input in memory and loads it into a TimeSeriesContainer. The
 * input is a total over a seasonal series and an intermittent one, with an Easter covariate on the
 * seasonal series. For each series the program prints its label, KPSS statistic, OCSB decision and
 * covariate count. It then prints the total's last year of values beside the Easter flags for that
 * year.
 */
using System;
using System.Linq;
using BeamCommon;
using BeamCommon.IData;
using BeamTSL.BtsLearning;

namespace BeamCommon.Example
{
    /// <summary>
    /// Loads a small monthly learning input (a total over two series) and checks each series.
    /// </summary>
    class Program
    {
        static void Main()
        {
            // The fixed seed makes the noise, and so every printed figure, repeat from run to run.
            var random = new Random(7);
            // Forty-eight months of a yearly cycle; for example, t = 3 gives 100 + 20·sin(π/2) =
            // 120, plus an integer noise of 0 to 4.
            var seasonal = Enumerable.Range(0, 48).Select(t => 100 + 20 * Math.Sin(2 * Math.PI * t / 12) + random.Next(5)).ToArray();
            // A value is drawn from 1 to 8 only when t % 3 == 0, so two months in three are zero.
            var sparse = Enumerable.Range(0, 48).Select(t => t % 3 == 0 ? (double)random.Next(1, 9) : 0).ToArray();

            var input = new BtsLearningCls { TsSampling = TsSamplingEnum.Monthly };
            var root = new NodeCls { NodeID = 1 };
            var child = new NodeCls { NodeID = 2, ParentNode = root };
            // The total is the element-wise sum of the two child series, so the tree adds up.
            var total = new TsCls { TSID = 1, Node = root, ObservedValues = seasonal.Zip(sparse, (a, b) => a + b).ToArray() };
            var promoted = new TsCls { TSID = 2, Node = child, ParentTS = total, ObservedValues = seasonal };
            // Key 100 becomes the covariate's MasterID and value 10 its ID, which must match the
            // CovariatesDictionary key added on the next line.
            promoted.CovariatesID.Add(100, 10);
            input.CovariatesDictionary.Add(10, new CovariateCls { tsCovariate = TsUtils.EasterMonth(new DateTime(2023, 1, 1)).Take(48).ToArray() });
            root.TsList.Add(total);
            child.TsList.Add(promoted);
            child.TsList.Add(new TsCls { TSID = 3, Node = child, ParentTS = total, ObservedValues = sparse });
            input.Nodes.Add(root);
            input.Nodes.Add(child);

            var container = new TimeSeriesContainer(input);
            foreach (var series in container.GetAllSeries())
            {
                var y = series.Observations.ToArray();
                // Passing true stores the label on the series as well as returning it.
                Console.WriteLine("Series {0}: {1}, KPSS {2:F3}, OCSB {3}, {4} covariate(s)",
                    series.Original.TSID, LabelingTS.Label(series, true), Tests.KPSS(y),
                    Tests.OCSB(y, 12), series.Covariates.Count());
            }

            // The covariate runs from January 2023 over the same 48 months, so Last(12) keeps the
            // months of 2026.
            var last = new FilteredSeries(container.Roots.First(), TimeSeriesFilters.Last(12));
            Console.WriteLine("Total in 2026:  " + string.Join(" ", last.Observations.Select(v => v.ToString("F0"))));
            Console.WriteLine("Easter in 2026: " + string.Join(" ", TsUtils.EasterMonth(new DateTime(2026, 1, 1)).Take(12)));
        }
    }
}
