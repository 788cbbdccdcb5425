/*
 * Covers several groups of helpers: array slicing, Easter covariates by month and by week, and
 * week numbering. It also covers series labels, the lookup of sampling by points per year,
 * SimpleSeries with its covariates and outliers, and filtered views of series and covariates. The
 * month and week figures are worked out from the Easter dates listed in the comments.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Loader;
using Xunit;

namespace BeamCommon.UnitTests
{
    public class SeriesTests
    {
        [Fact]
        public void SlicesASeries()
        {
            var data = new double[] { 0, 0, 1, 2, 3 };
            // Trim and TrimZeros drop the leading zeros. TrimEnd and SkipEnd drop the last n
            // values, and Last keeps the final n.
            Assert.Equal(new double[] { 1, 2, 3 }, TsUtils.Trim(data));
            Assert.Equal(new double[] { 1, 2, 3 }, data.TrimZeros());
            Assert.Equal(new double[] { 0, 0, 1 }, TsUtils.TrimEnd(data, 2));
            Assert.Equal(new double[] { 0, 0, 1 }, data.SkipEnd(2));
            Assert.Equal(new double[] { 2, 3 }, data.Last(2));
            // LoopTake repeats the values cyclically: 1, 2, 3, 1, 2, 3, 1.
            Assert.Equal(new double[] { 1, 2, 3, 1, 2, 3, 1 }, new double[] { 1, 2, 3 }.LoopTake(7));
        }

        [Fact]
        public void EasterCovariatesByMonth()
        {
            // Easter: 20 April 2025, 5 April 2026, 28 March 2027, 16 April 2028 (the last one listed)
            var from = new DateTime(2025, 1, 1);
            // Forty months, January 2025 to April 2028, ending at the month of the last listed
            // Easter.
            var month = TsUtils.EasterMonth(from).ToArray();
            Assert.Equal(40, month.Length);
            // The flags fall on April 2025 (3), April 2026 (15), March 2027 (26) and April 2028
            // (39).
            Assert.Equal(new[] { 3, 15, 26, 39 }, Enumerable.Range(0, 40).Where(i => month[i] == 1));
            var day = TsUtils.EasterDayMonth(from).ToArray();
            // EasterDayMonth gives the day of Easter in its own month and 0 elsewhere: 20 in April
            // 2025, 5 in April 2026.
            Assert.Equal(new double[] { 0, 0, 0, 20, 0 }, day.Take(5));
            Assert.Equal(5, day[15]);
            var daysTo = TsUtils.EasterMonthDaysTo(from).ToArray();
            // These are days from the month's first day to that calendar year's Easter. 1 January
            // 2025 is 31 + 28 + 31 + 19 = 109 days before 20 April, and 1 May is 11 days after. 1
            // December is 225 days after. At 1 January 2026 it switches to 5 April 2026, 94 days
            // ahead.
            Assert.Equal(new double[] { -109, 11, 225, -94 }, new[] { daysTo[0], daysTo[4], daysTo[11], daysTo[12] });
            // Months after that year's Easter month are 1: May to December 2025, then 0 again from
            // January 2026 until May 2026.
            Assert.Equal(new double[] { 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 1 },
                TsUtils.EasterMonthPast(from).Take(17));

            // The Easter dates under a culture with another calendar, in a fresh copy of the library
            var culture = CultureInfo.CurrentCulture;
            // The test switches to a culture whose default calendar is not Gregorian. It loads a
            // second copy of the library into a collectible load context, so that AllEasterMonths
            // is built again under that culture. Entry 32 must still be the Gregorian 5 April
            // 2026.
            CultureInfo.CurrentCulture = new CultureInfo("ar-SA");
            try
            {
                var library = new AssemblyLoadContext("ar-SA", true).LoadFromAssemblyPath(typeof(TsUtils).Assembly.Location);
                var easter = (DateTime[])library.GetType("BeamCommon.TsUtils").GetField("AllEasterMonths").GetValue(null);
                Assert.Equal(new DateTime(2026, 4, 5), easter[32]);
            }
            finally
            {
                // The culture is restored even if an assertion fails, so other tests keep the
                // original culture.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void EasterCovariatesByWeek()
        {
            // Weeks from Monday 7 April 2025: Easter Sunday 20 April ends the second one
            var from = new DateTime(2025, 4, 7);
            // Week 0 runs 7 to 13 April and week 1, 14 to 20 April, holds Easter.
            Assert.Equal(new double[] { 0, 1, 0 }, TsUtils.EasterWeek(from).Take(3));
            // EasterWeeksTo counts weeks left to Easter and turns negative after it. ThenZero puts
            // 0 in place of the negative values, and WeeksPast flags the weeks after Easter.
            Assert.Equal(new double[] { 1, 0, -1 }, TsUtils.EasterWeeksTo(from).Take(3));
            Assert.Equal(new double[] { 1, 0, 0 }, TsUtils.EasterWeeksToThenZero(from).Take(3));
            Assert.Equal(new double[] { 0, 0, 1 }, TsUtils.EasterWeeksPast(from).Take(3));
            // From Monday 29 December 2025, week 13 starts 30 March 2026 and ends on Easter, 5
            // April, across the year change.
            Assert.Equal(1, TsUtils.EasterWeek(new DateTime(2025, 12, 29)).ToArray()[13]);
            // 1 January 2025 is a Wednesday and the 5th a Sunday, both in week 1. Monday the 6th
            // starts week 2, so weeks start on Monday and the partial first week counts as week 1.
            Assert.Equal(new[] { 1, 1, 2 }, new[] { 1, 5, 6 }.Select(d => TsUtils.WeekInYear(new DateTime(2025, 1, d))));
        }

        [Fact]
        public void LabelsASeries()
        {
            var smooth = new SimpleSeries(Enumerable.Repeat(5.0, 24), SamplingEnum.MONTHLY);
            Assert.Equal(LabelingTS.Labels.Smooth, LabelingTS.Label(smooth, true));
            Assert.Equal(LabelingTS.Labels.Smooth, smooth.TsLabel);

            // Every third month is 4 and the rest are 0; both the series and the raw array are
            // labelled Intermittent.
            var sparse = Enumerable.Range(0, 24).Select(t => t % 3 == 0 ? 4.0 : 0).ToArray();
            Assert.Equal(LabelingTS.Labels.Intermittent, LabelingTS.Label(new SimpleSeries(sparse, SamplingEnum.MONTHLY)));
            Assert.Equal(LabelingTS.Labels.Intermittent, LabelingTS.Label(sparse));
        }

        [Fact]
        public void DiscontinuedDependsOnTheSamplingsYearAndSaveStoresTheLabel()
        {
            var twelveZeros = new SimpleSeries(Enumerable.Repeat(5.0, 10).Concat(new double[12]), SamplingEnum.MONTHLY);
            var thirteenZeros = new SimpleSeries(Enumerable.Repeat(5.0, 10).Concat(new double[13]), SamplingEnum.MONTHLY);
            // Twelve trailing zeros, one monthly year, still give Smooth, and without true the
            // label is not stored. Thirteen give Discontinued. For quarterly data, five zeros
            // already exceed the four periods of a year.
            Assert.Equal(LabelingTS.Labels.Smooth, LabelingTS.Label(twelveZeros));
            Assert.Equal(LabelingTS.Labels.Unknown, twelveZeros.TsLabel);
            Assert.Equal(LabelingTS.Labels.Discontinued, LabelingTS.Label(thirteenZeros, true));
            Assert.Equal(LabelingTS.Labels.Discontinued, thirteenZeros.TsLabel);
            var quarterly = new SimpleSeries(Enumerable.Repeat(5.0, 10).Concat(new double[5]), SamplingEnum.QUARTERLY);
            Assert.Equal(LabelingTS.Labels.Discontinued, LabelingTS.Label(quarterly));
        }

        [Fact]
        public void SamplingFromDataPerYear()
        {
            Assert.True(SamplingEnum.Sampling(12) == SamplingEnum.MONTHLY);
            Assert.Equal(SamplingEnum.WEEKLY, SamplingEnum.Sampling(52));
            Assert.Equal(SamplingEnum.DAILY, SamplingEnum.Sampling(366));
            // Seven points per year match no sampling, so the lookup gives UNKNOWN.
            Assert.Equal(SamplingEnum.UNKNOWN, SamplingEnum.Sampling(7));
            Assert.True(SamplingEnum.MONTHLY != SamplingEnum.QUARTERLY);
            Assert.False(SamplingEnum.MONTHLY.Equals(null));
            Assert.Equal(12, SamplingEnum.MONTHLY.Period);
            // QUARTERLY lists a single period, 4.
            Assert.Equal(new[] { 4 }, SamplingEnum.QUARTERLY.Periods);
        }

        [Fact]
        public void ASeriesInMemory()
        {
            var series = new SimpleSeries(new double[] { 1, 2, 3 });
            Assert.Equal(SamplingEnum.UNKNOWN, series.Sampling);
            // With no lag given, the test expects this covariate to have Lag 2.
            series.AddCovariate(new double[] { 7, 8, 9 }, id: 1, masterid: 2, locked: true);
            series.AddCovariate(new SimpleCovariate(new double[] { 4, 5, 6 }, lag: 3));
            var covariates = series.Covariates.ToArray();
            Assert.Equal(new object[] { 1, 2, true, 2 }, new object[] { covariates[0].ID, covariates[0].MasterID, covariates[0].Locked, covariates[0].Lag });
            Assert.Equal(new double[] { 4, 5, 6 }, covariates[1].X);
            series.AddOutlier(new[] { 1 }, 1, 0);
            // SimpleSeries keeps each outlier as its array of period indices.
            Assert.Equal(new[] { 1 }, series.Outliers.Single());
        }

        [Fact]
        public void FilteredViewsOfASeries()
        {
            var original = new SimpleSeries(new double[] { 1, 2, 3, 4, 5, 6 }, SamplingEnum.MONTHLY);
            original.AddCovariate(new double[] { 1, 1, 1, 1, 1, 1 });
            // Local helper: a FilteredSeries over the original with the given filter, read out as
            // an array.
            double[] view(Func<IEnumerable<double>, IEnumerable<double>> filter) => new FilteredSeries(original, filter).Observations.ToArray();
            Assert.Equal(new double[] { 1, 2 }, view(TimeSeriesFilters.Take(2)));
            Assert.Equal(new double[] { 5, 6 }, view(TimeSeriesFilters.Skip(4)));
            Assert.Equal(new double[] { 1, 2 }, view(TimeSeriesFilters.SkipEnd(4)));
            // Mid(1, 2) starts at index 1 and takes 2 values.
            Assert.Equal(new double[] { 2, 3 }, view(TimeSeriesFilters.Mid(1, 2)));
            Assert.Equal(new double[] { 5, 6 }, view(TimeSeriesFilters.Last(2)));
            Assert.Equal(new double[] { 6 }, view(TimeSeriesFilters.LAST));
            Assert.Equal(new double[6], view(TimeSeriesFilters.Zeros));
            // The mean of 1 to 6 is 21 / 6 = 3.5, repeated over all six positions.
            Assert.Equal(Enumerable.Repeat(3.5, 6), view(TimeSeriesFilters.Mean));
            Assert.Empty(view(TimeSeriesFilters.EMPTY));
            Assert.Equal(original.Observations, view(TimeSeriesFilters.IDENTITY));

            var filtered = new FilteredSeries(original, TimeSeriesFilters.Take(2), CovariatesFilters.Take(2));
            Assert.Equal(new double[] { 1, 1 }, filtered.Covariates.Single().X);
            filtered.Sampling = SamplingEnum.WEEKLY;
            filtered.PositiveForecasts = true;
            filtered.TsLabel = LabelingTS.Labels.Smooth;
            filtered.AddOutlier(new[] { 0 }, 0, 1);
            filtered.Observations = new double[] { 9, 8, 7 };
            // Every setter on the filtered view writes through to the original series.
            Assert.Equal(SamplingEnum.WEEKLY, original.Sampling);
            Assert.True(original.PositiveForecasts);
            Assert.Equal(LabelingTS.Labels.Smooth, original.TsLabel);
            Assert.Single(original.Outliers);
            Assert.Equal(new double[] { 9, 8, 7 }, original.Observations);
            // The view still applies Take(2) to the new observations 9, 8, 7, giving 9, 8.
            Assert.Equal(new double[] { 9, 8 }, filtered.Observations);
        }

        [Fact]
        public void FilteredViewsOfCovariates()
        {
            ICovariate[] covariates = { new SimpleCovariate(new double[] { 1, 2, 3, 4 }, id: 5) };
            // LOCKED marks each covariate as locked and keeps its ID; UNLOCKED clears the mark
            // again.
            Assert.True(CovariatesFilters.LOCKED(covariates).Single().Locked);
            Assert.False(CovariatesFilters.UNLOCKED(CovariatesFilters.LOCKED(covariates)).Single().Locked);
            Assert.Equal(5, CovariatesFilters.LOCKED(covariates).Single().ID);
            Assert.Equal(new double[] { 2, 4, 6, 8 }, CovariatesFilters.Apply(x => x.Select(v => 2 * v))(covariates).Single().X);
            Assert.Equal(new double[] { 1, 2 }, CovariatesFilters.Take(2)(covariates).Single().X);
            Assert.Equal(new double[] { 3, 4 }, CovariatesFilters.Skip(2)(covariates).Single().X);
            Assert.Equal(new double[] { 1, 2, 3 }, CovariatesFilters.SkipEnd(1)(covariates).Single().X);
            // These puts the given arrays in place of the covariates' values.
            Assert.Equal(new double[] { 9 }, CovariatesFilters.These(new[] { new double[] { 9 } })(covariates).Single().X);
            Assert.Empty(CovariatesFilters.EMPTY(covariates));
            Assert.Null(CovariatesFilters.NULL(covariates));
            Assert.Same(covariates, CovariatesFilters.IDENTITY(covariates));
            // The filters pass a null list through as null.
            Assert.Null(CovariatesFilters.Take(2)(null));
        }
    }
}
