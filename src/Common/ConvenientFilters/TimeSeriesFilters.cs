/*
 * Lets a time series be viewed through transforms without copying it. FilteredSeries wraps an
 * ITimeSeries and, on each read, passes the wrapped observations and covariates through the
 * current Filter and CovariatesFilter, which can be swapped at any time; every other member, and
 * every write, goes straight to the wrapped series. TimeSeriesFilters supplies ready-made
 * observation transforms to use as Filter.
 */
using System.Collections.Generic;
using System.Linq;

namespace BeamCommon
{
  public class FilteredSeries : ITimeSeries
  {
    private System.Func<IEnumerable<double>, IEnumerable<double>> filter;
    private System.Func<IEnumerable<ICovariate>, IEnumerable<ICovariate>> covfilter;
    private ITimeSeries original;

    public System.Func<IEnumerable<double>, IEnumerable<double>> Filter
    {
      get { return filter; }
      set { filter = value; }
    }

    public System.Func<IEnumerable<ICovariate>, IEnumerable<ICovariate>> CovariatesFilter
    {
      set { covfilter = value; }
      get { return covfilter; }
    }

    public FilteredSeries(ITimeSeries original,
      System.Func<IEnumerable<double>, IEnumerable<double>> filter = null,
      System.Func<IEnumerable<ICovariate>, IEnumerable<ICovariate>> covfilter = null
      )
    {
      this.filter = filter;
      this.original = original;
      this.covfilter = covfilter;
    }

    public IEnumerable<ICovariate> Covariates
    {
      get { return covfilter == null ? original.Covariates : covfilter(original.Covariates); }
    }

    /// <summary>
    /// Reads are filtered but writes bypass the filter: after setting 1,2,3 with Filter set to
    /// Take(2), reading back gives 1,2.
    /// </summary>
    public IEnumerable<double> Observations
    {
      get { return filter == null ? original.Observations : filter(original.Observations); }
      set { original.Observations = value; }
    }

    public SamplingEnum Sampling
    {
      get { return original.Sampling; }
      set { original.Sampling = value; }
    }

    public bool PositiveForecasts
    {
      get { return original.PositiveForecasts; }
      set { original.PositiveForecasts = value; }
    }

    public LabelingTS.Labels TsLabel
    {
      get { return original.TsLabel; }
      set { original.TsLabel = value; }
    }

    public void AddOutlier(IEnumerable<int> index, int d, int D)
    {
      original.AddOutlier(index, d, D);
    }
  }
  public class TimeSeriesFilters
  {
    public static System.Func<IEnumerable<double>, IEnumerable<double>> EMPTY =
      (IEnumerable<double> ts) => Enumerable.Empty<double>();
    /// <summary>
    /// Yields a one-element sequence holding the final value; Enumerable.Last throws on an empty
    /// input.
    /// </summary>
    public static System.Func<IEnumerable<double>, IEnumerable<double>> LAST =
      (IEnumerable<double> ts) => Enumerable.Repeat(ts.Last(), 1);
    public static System.Func<IEnumerable<double>, IEnumerable<double>> IDENTITY = (IEnumerable<double> ts) => ts;
    public static System.Func<IEnumerable<double>, IEnumerable<double>> Take(int size)
    {
      return (IEnumerable<double> a) => a.Take(size);
    }
    public static System.Func<IEnumerable<double>, IEnumerable<double>> Skip(int size)
    {
      return (IEnumerable<double> a) => a.Skip(size);
    }
    public static System.Func<IEnumerable<double>, IEnumerable<double>> SkipEnd(int size)
    {
      return (IEnumerable<double> a) => a.SkipEnd(size);
    }
    public static System.Func<IEnumerable<double>, IEnumerable<double>> Mid(int skip, int take)
    {
      return (IEnumerable<double> a) => a.Skip(skip).Take(take);
    }
    /// <summary>
    /// Counts the input first, then skips all but the final count values: 5 values with count 2
    /// skips 3 and keeps the last 2. A count larger than the length makes the skip negative, which
    /// Skip treats as zero, so the whole input is returned.
    /// </summary>
    public static System.Func<IEnumerable<double>, IEnumerable<double>> Last(int count)
    {
      return (IEnumerable<double> a) => a.Skip(a.Count() - count);
    }

    /// <summary>
    /// Both enumerate the input to size the result; Mean also needs a non-empty input, since
    /// Average throws on an empty one. For 2,4,6 Mean gives 4,4,4.
    /// </summary>
    public static System.Func<IEnumerable<double>, IEnumerable<double>> Zeros =
      (IEnumerable<double> ts) => Enumerable.Repeat(0.0, ts.Count());
    public static System.Func<IEnumerable<double>, IEnumerable<double>> Mean =
      (IEnumerable<double> ts) => Enumerable.Repeat(ts.Average(), ts.Count());
  }
}
