/*
 * Builds reusable transformations over covariate sequences. FilteredCovariate wraps one ICovariate
 * and, on each property read, passes the wrapped X, Locked or Lag through an optional delegate,
 * falling back to the wrapped value when that delegate is null; the two IDs always come straight
 * from the wrapped covariate. CovariatesFilters returns delegates that map a whole sequence to
 * such wrappers, so they can be handed to FilteredSeries as its covariate filter.
 */
using System.Collections.Generic;
using System.Linq;

namespace BeamCommon
{
  public class FilteredCovariate : ICovariate
  {
    private ICovariate Original;
    private System.Func<int, int> LagFilter;
    private System.Func<bool, bool> LockedFilter;
    private System.Func<IEnumerable<double>, IEnumerable<double>> XFilter;

    /// <summary>
    /// xFilter has no default but may be null, in which case X passes through unchanged; the
    /// wrapped covariate is read on every access, so later changes to it show through the wrapper.
    /// </summary>
    public FilteredCovariate(ICovariate original,
      System.Func<IEnumerable<double>, IEnumerable<double>> xFilter,
      System.Func<bool, bool> lockFilter = null,
      System.Func<int, int> lagFilter = null)
    {
      this.Original = original;
      this.XFilter = xFilter;
      this.LockedFilter = lockFilter;
      this.LagFilter = lagFilter;
    }

    public IEnumerable<double> X
    {
      get
      {
        if (XFilter == null) return Original.X;
        else return XFilter(Original.X);
      }
    }

    public bool Locked
    {
      get
      {
        if (LockedFilter == null) return Original.Locked;
        else return LockedFilter(Original.Locked);
      }
    }

    public int Lag
    {
      get
      {
        if (LagFilter == null) return Original.Lag;
        else return LagFilter(Original.Lag);
      }
    }

    public int MasterID
    {
      get { return Original.MasterID; }
    }

    public int ID
    {
      get { return Original.ID; }
    }
  }

  public class CovariatesFilters
  {

    #region filters

    /// <summary>
    /// Forces every covariate to read as unlocked with a lock delegate that ignores its input,
    /// while X and Lag pass through. Select is lazy, so new wrappers are built on each enumeration.
    /// A null sequence stays null.
    /// </summary>
    public static readonly System.Func<IEnumerable<ICovariate>, IEnumerable<ICovariate>> UNLOCKED =
      (IEnumerable<ICovariate> a) =>
        a == null ? null : a.Select(series => new FilteredCovariate(series, null, (bool l) => false));
    public static readonly System.Func<IEnumerable<ICovariate>, IEnumerable<ICovariate>> LOCKED =
      delegate (IEnumerable<ICovariate> a) { if (a == null) return null; else return a.Select(series => new FilteredCovariate(series, null, (bool l) => true)); };

    /// <summary>
    /// Applies one observation transform to the X of each covariate; a null filter gives wrappers
    /// that change nothing.
    /// </summary>
    public static System.Func<IEnumerable<ICovariate>, IEnumerable<ICovariate>> Apply(
      System.Func<IEnumerable<double>, IEnumerable<double>> filter)
    {
      return delegate (IEnumerable<ICovariate> a)
      { return a == null ? a : a.Select(series => new FilteredCovariate(series, filter)); };
    }

    /// <summary>
    /// For example, Take(3) on a covariate whose X is 1,2,3,4,5 yields 1,2,3, and its lock and lag
    /// are untouched.
    /// </summary>
    public static System.Func<IEnumerable<ICovariate>, IEnumerable<ICovariate>> Take(int length)
    {
      return delegate (IEnumerable<ICovariate> a)
      {
        return a == null ? null : a.Select(series => new FilteredCovariate(series, x => x.Take(length)));
      };
    }

    public static System.Func<IEnumerable<ICovariate>, IEnumerable<ICovariate>> Skip(int length)
    {
      return delegate (IEnumerable<ICovariate> a)
      { return a == null ? null : a.Select(series => new FilteredCovariate(series, x => x.Skip(length))); };
    }

    public static System.Func<IEnumerable<ICovariate>, IEnumerable<ICovariate>> SkipEnd(int length)
    {
      return delegate (IEnumerable<ICovariate> a)
      {
        return a == null ? null : a.Select(series => new FilteredCovariate(series, x => x.SkipEnd(length)));
      };
    }

    public static System.Func<IEnumerable<ICovariate>, IEnumerable<ICovariate>> EMPTY = (IEnumerable<ICovariate> a) => Enumerable.Empty<ICovariate>();

    /// <summary>
    /// Ignores the incoming sequence and yields fresh SimpleCovariate objects from the given data,
    /// each with the SimpleCovariate defaults: ID 0, master ID 0, unlocked, lag 2.
    /// </summary>
    public static System.Func<IEnumerable<ICovariate>, IEnumerable<ICovariate>> These(IEnumerable<IEnumerable<double>> covs)
    {
      return (IEnumerable<ICovariate> a) => {
        return from data in covs select new SimpleCovariate(data);
      };
    }

    /// <summary>
    /// NULL turns any input, even a non-empty one, into null, unlike EMPTY, which gives an empty
    /// sequence; IDENTITY returns its input as is, null included.
    /// </summary>
    public static System.Func<IEnumerable<ICovariate>, IEnumerable<ICovariate>> NULL = (IEnumerable<ICovariate> a) => null;
    public static System.Func<IEnumerable<ICovariate>, IEnumerable<ICovariate>> IDENTITY = (IEnumerable<ICovariate> a) => a;
    #endregion
  }
}
