/*
 * Builds a small hierarchical learning input and loads it into a TimeSeriesContainer. The tests
 * then check the resulting tree and how each series reads the input objects it wraps. They also
 * cover the loading rules: extra roots, minimum data, line shape, forced model and the
 * negative-value mode. Last come the outlier natures, the mapping from label to type, and how
 * stored forecasts are kept and replaced.
 */
using System;
using System.Linq;
using BeamCommon.IData;
using BeamTSL.BtsLearning;
using Xunit;

namespace BeamCommon.UnitTests
{
    public class ContainerTests
    {
        // A total (node 1) over series 2 and 3 (node 2) and series 4 (node 3); series 2 has covariate 10.
        static BtsLearningCls Input(params NodeCls[] extraRoots)
        {
            // NeverAllow is what makes every series report PositiveForecasts as true below.
            var input = new BtsLearningCls { TsSampling = TsSamplingEnum.Monthly, ForecastNegativeValuesMode = BtsForecastNegativeValuesModeEnum.NeverAllow };
            var root = new NodeCls { NodeID = 1 };
            var total = new TsCls { TSID = 1, Node = root, ObservedValues = new double[] { 5, 6, 7, 8 } };
            root.TsList.Add(total);
            input.Nodes.Add(root);
            var node2 = new NodeCls { NodeID = 2, ParentNode = root };
            var node3 = new NodeCls { NodeID = 3, ParentNode = root };
            input.Nodes.Add(node2);
            input.Nodes.Add(node3);
            foreach (var id in new[] { 2, 3, 4 })
            {
                var node = id == 4 ? node3 : node2;
                // Series 2 and 3 share node 2 and series 4 sits alone on node 3, each with values
                // 0, 0, 1, 2 under the total.
                node.TsList.Add(new TsCls { TSID = id, Node = node, ParentTS = total, ObservedValues = new double[] { 0, 0, 1, 2 } });
            }
            // Key 100 is read back as MasterID and value 10 as ID, which is the
            // CovariatesDictionary key added next.
            node2.TsList[0].CovariatesID.Add(100, 10);
            // Forced is read back as Locked and MaxLag as Lag.
            input.CovariatesDictionary.Add(10, new CovariateCls { tsCovariate = new double[] { 1, 0, 0, 1 }, Forced = true, MaxLag = 3 });
            input.Nodes.AddRange(extraRoots);
            return input;
        }

        static TimeSeries Series(TimeSeriesContainer container, int id)
        {
            // Single throws if the id is missing or appears twice, so each lookup also checks
            // uniqueness.
            return container.GetAllSeries().Single(s => s.Original.TSID == id);
        }

        [Fact]
        public void LoadsALearningInputIntoATree()
        {
            var container = new TimeSeriesContainer(Input());
            Assert.Equal(new[] { 1 }, container.Roots.Select(s => s.Original.TSID));
            // Leaves are sorted first because only their set is checked, not their order.
            Assert.Equal(new[] { 2, 3, 4 }, container.Leaves.Select(s => s.Original.TSID).OrderBy(i => i));
            // Series come out parent first, then children in id order.
            Assert.Equal(new[] { 1, 2, 3, 4 }, container.GetAllSeries().Select(s => s.Original.TSID));
            // Not a line, since the root has two child nodes; the third test removes node 3 to get
            // one.
            Assert.False(container.IsLine());
            Assert.Equal(ModelsEnum.ALL, container.ForcedModel);
            Assert.All(container.GetAllSeries(), s => Assert.Equal(SamplingEnum.MONTHLY, s.Sampling));
            Assert.All(container.GetAllSeries(), s => Assert.True(s.PositiveForecasts));
        }

        [Fact]
        public void ASeriesBackedByTheInput()
        {
            var container = new TimeSeriesContainer(Input());
            var total = container.Roots.Single();
            var series = Series(container, 2);
            Assert.Equal(new double[] { 0, 0, 1, 2 }, series.Observations);
            var covariate = series.Covariates.Single();
            // Covariate 10 comes back with ID 10, MasterID 100, Locked true and Lag 3, as set in
            // Input.
            Assert.Equal(new object[] { 10, 100, true, 3 }, new object[] { covariate.ID, covariate.MasterID, covariate.Locked, covariate.Lag });
            Assert.Equal(new double[] { 1, 0, 0, 1 }, covariate.X);
            Assert.Empty(Series(container, 3).Covariates);

            // The flags (1, 1) give RegularAndSeasonal; the last test shows (1, 0) gives Seasonal
            // and (0, 1) gives Regular.
            series.AddOutlier(new[] { 2 }, 1, 1);
            Assert.Equal(new[] { 2 }, series.Outliers.Single().EventPeriodIDs);
            Assert.Equal(OutlierNatureEnum.RegularAndSeasonal, series.Outliers.Single().Nature);

            // The label stays Unknown until Label is called with true. That call also writes
            // TStype on the wrapped TsCls: Smooth becomes Discontinuous.
            Assert.Equal(LabelingTS.Labels.Unknown, series.TsLabel);
            Assert.Equal(LabelingTS.Labels.Smooth, LabelingTS.Label(series, true));
            Assert.Equal(TsTypeEnum.Discontinuous, series.Original.TStype);
            Assert.Equal(LabelingTS.Labels.Smooth, series.TsLabel);

            Assert.Null(series.GetForecast(ModelsEnum.NAIVE));
            var forecast = new ForecastSeries(new double[] { 3 }, new double[] { 1 });
            // SetForecast returns the forecast it replaces, which is null the first time.
            Assert.Null(series.SetForecast(ModelsEnum.NAIVE, forecast));
            Assert.Same(forecast, series.GetForecast(ModelsEnum.NAIVE));

            // Children are grouped by node: series 2 and 3 on node 2, series 4 on node 3.
            Assert.Equal(new[] { new[] { 2, 3 }, new[] { 4 } }, total.AllChildrenGroups.Select(g => g.Select(s => s.Original.TSID).ToArray()));
            Assert.Same(total, series.ParentSeries);
        }

        [Fact]
        public void InputRulesOfTheContainer()
        {
            // Node 9 has no ParentNode, so it would be a second root, and loading throws.
            Assert.Throws<NotSupportedException>(() => new TimeSeriesContainer(Input(new NodeCls { NodeID = 9 })));

            // With mindata 3 only the total remains; each child has two non-zero values against
            // the total's four.
            var dropped = new TimeSeriesContainer(Input(), mindata: 3);
            Assert.Equal(new[] { 1 }, dropped.GetAllSeries().Select(s => s.Original.TSID));

            var line = Input();
            // Index 2 is node 3, so series 4 goes and the root keeps a single child node, which
            // makes a line.
            line.Nodes.RemoveAt(2);
            line.GlobalMethod = BtsGlobalMethodEnum.Naive;
            line.ForecastNegativeValuesMode = BtsForecastNegativeValuesModeEnum.AlwaysAllow;
            var container = new TimeSeriesContainer(line);
            Assert.True(container.IsLine());
            Assert.Equal(ModelsEnum.NAIVE, container.ForcedModel);
            Assert.All(container.GetAllSeries(), s => Assert.False(s.PositiveForecasts));
            // ForcedModel follows the input after loading: changing GlobalMethod to SNaive gives
            // SNAIVE without building a new container.
            line.GlobalMethod = BtsGlobalMethodEnum.SNaive;
            Assert.Equal(ModelsEnum.SNAIVE, container.ForcedModel);
        }

        [Fact]
        public void OutlierNatureLabelMappingAndReplacedForecast()
        {
            var series = new TimeSeriesContainer(Input()).Roots.Single();
            series.AddOutlier(new[] { 0 }, 0, 0);
            series.AddOutlier(new[] { 1 }, 1, 0);
            series.AddOutlier(new[] { 2 }, 0, 1);
            Assert.Equal(new[] { OutlierNatureEnum.None, OutlierNatureEnum.Seasonal, OutlierNatureEnum.Regular },
                series.Outliers.Select(o => o.Nature));

            // Reading TsType after setting each label checks the mapping: Discontinued gives
            // Intermittent, Smooth gives Discontinuous, Intermittent gives Venture. The label also
            // reads back unchanged.
            var labels = new[] { LabelingTS.Labels.Discontinued, LabelingTS.Labels.Smooth, LabelingTS.Labels.Intermittent };
            var types = new[] { TsTypeEnum.Intermittent, TsTypeEnum.Discontinuous, TsTypeEnum.Venture };
            for (int i = 0; i < 3; i++)
            {
                series.TsLabel = labels[i];
                Assert.Equal(types[i], series.TsType);
                Assert.Equal(labels[i], series.TsLabel);
            }

            var first = new ForecastSeries();
            var second = new ForecastSeries();
            series.SetForecast("model", first);
            // Storing a second forecast under the same key returns the first one and replaces it.
            Assert.Same(first, series.SetForecast("model", second));
            Assert.Same(second, series.GetForecast("model"));
        }
    }
}
