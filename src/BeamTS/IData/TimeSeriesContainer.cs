/*
 * Builds a tree of TimeSeries objects from a BtsLearningCls input, linking each series to its
 * parent by TSID and recording the roots and the childless leaves. The constructor does all the
 * work: it sets the sign rule and sampling once, rejects inputs with more than one parentless
 * node, then wraps each TsCls and drops sparse series. Later queries (IsLine, ForcedModel,
 * GetAllSeries) read only the built lists and the stored input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using BeamTSL.BtsLearning;

namespace BeamCommon.IData
{
  /// <summary>
  /// Container that stores all timeseries into a structured tree format
  /// </summary>
  public class TimeSeriesContainer
  {
    private List<TimeSeries> roots;
    private List<TimeSeries> leaves;
    private bool positive;
    private BtsLearningCls original;

    /// <summary>
    /// Determines whether the current container decribes a single series (line) or a multivariate structure (tree)
    /// </summary>
    public bool IsLine()
    {
      // Walks upward from the first leaf, counting series. For example, a leaf, its parent and a
      // root give 3, which matches an input with 3 nodes, so the container is a line. With no
      // leaves the answer is false.
      if( !leaves.Any() ) return false;
      TimeSeries ts = leaves.First();
      int count =0;
      while(ts!=null)
      {
        count++;
        ts = ts.ParentSeries;
      }
      return count==original.Nodes.Count();
    }

    public BtsLearningCls Original { get { return original; } }

    /// <summary>
    /// Model imposed by the global method of the input
    /// </summary>
    public ModelsEnum ForcedModel
    {
      get
      {
        // Global methods other than SNaive and Naive, including Automatic, leave every model
        // allowed.
        switch (original.GlobalMethod)
        {
          case BtsGlobalMethodEnum.Automatic:
            return ModelsEnum.ALL;
          case BtsGlobalMethodEnum.SNaive:
            return ModelsEnum.SNAIVE;
          case BtsGlobalMethodEnum.Naive:
            return ModelsEnum.NAIVE;
          default:
            return ModelsEnum.ALL;
        }
      }
    }

    /// <summary>
    /// Read the BtsLearningCls and return all timeseries inside a single tree structure
    /// </summary>
    /// <param name="input">Input BtsLearningCls</param>
    /// <param name="mindata">Minimum number of observation to include in the model (0 means that only data with no observation is discarded)</param>
    public TimeSeriesContainer(BtsLearningCls input, int mindata=1)
    {
      original = input;

      roots = new List<TimeSeries>();
      leaves = new List<TimeSeries>(); 
      // Any negative-values mode except AlwaysAllow makes every built series request positive
      // forecasts.
      if(input.ForecastNegativeValuesMode != BtsForecastNegativeValuesModeEnum.AlwaysAllow)
      {
				positive=true;
      }

      SamplingEnum sampling = ConvertSampling(input.TsSampling);

      NodeCls root = null;
      // Only one node may lack a parent; a second one throws before any series is built.
      foreach (NodeCls node in input.Nodes)
      {
        if (node.ParentNode == null)
        {
          if (root != null)
          {
            throw new NotSupportedException("Multiple roots are not supported");
          }
          root = node;
        }
      }

      // Keyed by TSID, so a series met in several nodes, or met first as another series' parent,
      // is built once and reused.
      var series = new Dictionary<int, TimeSeries>();
      foreach (NodeCls node in input.Nodes)
      {
        foreach (TsCls ts in node.TsList)
        {
          TimeSeries curr=null, parent = null;
          if (!series.ContainsKey(ts.TSID))
          {
            // Leading zeros are ignored when counting: [0,0,3,0,5] counts 3. With the default
            // mindata of 1, only all-zero series are dropped, and mindata 0 keeps every series.
            curr = new TimeSeries(input, ts, sampling, positive);
            // If enabled, discard series with 0 observations
            if (curr.Observations.SkipWhile(a => a== 0).Count() < mindata)
            {
              continue;
            }
            series.Add(ts.TSID, curr);
          }
          curr = series[ts.TSID];
          if (ts.ParentTS != null)
          {
            if (!series.ContainsKey(ts.ParentTS.TSID))
            {
              parent = new TimeSeries(input, ts.ParentTS, sampling, positive);
              // If enabled, discard series with 0 observations
              if (parent.Observations.SkipWhile(a => a== 0).Count() < mindata)
              {
                continue;
              }
              series.Add(ts.ParentTS.TSID, parent);
            }
            parent = series[ts.ParentTS.TSID];
            parent.AddChild(curr);
          }
          else
          {
            roots.Add(curr);
          }
        }
      }

      // Seek all leaves
      leaves = new List<TimeSeries>(series.Values.Where(ts => !ts.AnyChild));

    }

    public IEnumerable<TimeSeries> Leaves { get { return leaves; } }

    public IEnumerable<TimeSeries> Roots { get { return roots; } }

    /// <summary>
    /// Any sampling not listed maps to UNKNOWN.
    /// </summary>
    private SamplingEnum ConvertSampling(TsSamplingEnum sampling)
    {
      switch (sampling)
      {
        case TsSamplingEnum.Annual:
          return SamplingEnum.YEARLY;
        case TsSamplingEnum.Biannual:
          return SamplingEnum.HALF_YEARLY;
        case TsSamplingEnum.Triannual:
          return SamplingEnum.TRIANNUALLY;
        case TsSamplingEnum.Quarterly:
          return SamplingEnum.QUARTERLY;
        case TsSamplingEnum.Monthly:
          return SamplingEnum.MONTHLY;
        case TsSamplingEnum.Weekly:
          return SamplingEnum.WEEKLY;
        case TsSamplingEnum.Daily:
          return SamplingEnum.DAILY;
        default:
          return SamplingEnum.UNKNOWN;
      }
    }

    /// <summary>
    /// Lazy pre-order traversal from the roots: each series is yielded before the flattened
    /// children of all its groups.
    /// </summary>
    public IEnumerable<TimeSeries> GetAllSeries()
    {
      foreach (var series in GetAllSeriesHelper(Roots))
      {
        yield return series;
      }
      yield break;
    }

    private IEnumerable<TimeSeries> GetAllSeriesHelper(IEnumerable<TimeSeries> ts)
    {
      foreach (var series in ts)
      {
        yield return series;
        // A null or empty AllChildrenGroups ends the branch.
        if (series.AllChildrenGroups!=null && series.AllChildrenGroups.Any())
        {
          IEnumerable<TimeSeries> children = GetAllSeriesHelper(series.AllChildrenGroups.SelectMany(x => x));
          foreach (var child in children)
          {
            yield return child;
          }
        }
      }
      yield break;
    }
  }
}
