/*
 * Adapts learning-library records (TsCls, CovariateCls, BtsLearningCls) to the ITimeSeries and
 * ICovariate interfaces. The TimeSeries constructor takes its observations from the TsCls, builds
 * one Covariate per entry of its covariate ID map by looking it up in the shared covariate
 * dictionary, and sets up an empty forecast store. TimeSeries also records outliers, keeps
 * forecasts keyed by arbitrary objects, and arranges child series into pools grouped by node ID,
 * linking each child back to its parent.
 */
using System.Collections.Generic;
using System.Linq;
using BeamTSL.BtsLearning;

namespace BeamCommon.IData
{
  /// <summary>
  /// Covariate data, lock flag and lag are read live from the wrapped CovariateCls, while the two
  /// IDs are fixed at construction.
  /// </summary>
  public class Covariate : ICovariate
  {
    public CovariateCls Original;
    private int masterID;
    private int _ID;

    public Covariate(int id, int masterId, CovariateCls covariate)
    {
      this._ID = id;
      this.masterID = masterId;
      this.Original = covariate;
    }

    public IEnumerable<double> X
    {
      get { return Original.tsCovariate; }
    }

    public bool Locked
    {
      get { return Original.Forced; }
    }

    public int Lag
    {
      get { return Original.MaxLag; }
    }

    public int MasterID
    {
      get { return masterID; }
    }

    public int ID
    {
      get { return _ID; }
    }
  }

  public class TimeSeries : BeamCommon.ITimeSeries
  {
    public const int INDEPENDENT = -12397;
    public TimeSeries ParentSeries = null;

    #region outliers
    private List<OutlierType> outliers = new List<OutlierType>();
    public List<OutlierType> Outliers { get { return this.outliers; } }

    /// <summary>
    /// d and D choose the nature: both 0 gives None, D = 0 with d nonzero gives Seasonal, d = 0
    /// with D nonzero gives Regular, and both nonzero gives RegularAndSeasonal; for example d = 1,
    /// D = 0 is Seasonal. The indices are copied into a list at the call.
    /// </summary>
    public void AddOutlier(IEnumerable<int> index, int d, int D)
    {
      OutlierType outlier = new OutlierType();
      outlier.EventPeriodIDs = index.ToList();
      if (D == 0 && d == 0) outlier.Nature = OutlierNatureEnum.None;
      else if (D == 0) outlier.Nature = OutlierNatureEnum.Seasonal;
      else if (d == 0) outlier.Nature = OutlierNatureEnum.Regular;
      else outlier.Nature = OutlierNatureEnum.RegularAndSeasonal;

      outliers.Add(outlier);
    }

    #endregion

    #region covariates
    private List<Covariate> covariates = new List<Covariate>();

    public IEnumerable<ICovariate> Covariates { get { return covariates; } }
    #endregion

    #region observations
    private IEnumerable<double> observations;
    private BeamCommon.SamplingEnum sampling;

    public IEnumerable<double> Observations
    {
      get { return observations; }
      set { observations = value; }
    }

    public BeamCommon.SamplingEnum Sampling
    {
      get { return sampling; }
      set { sampling = value; }
    }

    public BeamTSL.BtsLearning.TsTypeEnum TsType
    {
      get { return Original.TStype; }
      set { Original.TStype = value; }
    }

    /// <summary>
    /// Until the TsLabel setter has run once, the getter reports Unknown whatever Original.TStype
    /// holds; writing TsType directly does not change this.
    /// </summary>
    private bool tsset = false;
    public LabelingTS.Labels TsLabel
    {
      get
      {
        if (!tsset) return LabelingTS.Labels.Unknown;
        // Discontinuous reads as Smooth, Intermittent as Discontinued, Venture as Intermittent,
        // and any other type as Unknown.
        switch (Original.TStype)
        {
          case TsTypeEnum.Discontinuous: return LabelingTS.Labels.Smooth;
          case TsTypeEnum.Intermittent: return LabelingTS.Labels.Discontinued;
          case TsTypeEnum.Venture: return LabelingTS.Labels.Intermittent;
        }
        return LabelingTS.Labels.Unknown;
      }
      set
      {
        // Discontinued and Smooth map back to their types; every other label, Unknown and
        // Intermittent included, is stored as Venture, which the getter then reports as
        // Intermittent.
        switch (value) {
          case LabelingTS.Labels.Discontinued:
            Original.TStype = TsTypeEnum.Intermittent;
            break;
          case LabelingTS.Labels.Smooth:
            Original.TStype = TsTypeEnum.Discontinuous;
            break;
          default:
            Original.TStype = TsTypeEnum.Venture;
            break;
        }
        tsset = true;
      }
    }


    private bool positive = false;
    public bool PositiveForecasts
    {
      get { return positive; }
      set { positive = value; }
    }
    #endregion

    public TsCls Original;
    private List<List<TimeSeries>> childSeries = null;

    Dictionary<object, ForecastSeries> forecasts;
    public object Model = null;

    public ForecastSeries GetForecast(object obj)
    {
      if (!forecasts.ContainsKey(obj)) return null;
      return forecasts[obj];
    }

    /// <summary>
    /// Stores the forecast under the key, replacing any earlier one, and returns the replaced
    /// forecast, or null if the key was new.
    /// </summary>
    public ForecastSeries SetForecast(object obj, ForecastSeries forecast)
    {
      ForecastSeries forecastSeries = null;
      if (forecasts.ContainsKey(obj))
        forecastSeries = forecasts[obj];
      forecasts[obj] = forecast;
      return forecastSeries;
    }

    public TimeSeries(BtsLearningCls input, TsCls tsCls,
      BeamCommon.SamplingEnum sampling,
      bool positive)
    {
      Original = tsCls;
      Sampling = sampling;
      this.positive = positive;
      this.Observations = tsCls.ObservedValues;
      // Each map entry's Value is both the covariate ID and the key into the shared covariate
      // dictionary, while its Key becomes the master ID; with no entries the covariate list stays
      // empty.
      if (tsCls.CovariatesID != null && tsCls.CovariatesID.Any()) {
        this.covariates = tsCls.CovariatesID.Select(kv => 
          new Covariate(kv.Value, kv.Key, input.CovariatesDictionary[kv.Value])
        ).ToList();
      }
      forecasts = new Dictionary<object, ForecastSeries>();
    }

    /// <summary>
    /// Stays null until a child is added, unlike the internal ChildSeries, which creates the list
    /// on first access.
    /// </summary>
    public List<List<TimeSeries>> AllChildrenGroups { get { return this.childSeries; } }
    public IEnumerable<TimeSeries> FirstChildrenGroup {
      get {
        if (childSeries == null || childSeries.Count == 0 || childSeries.First().Count == 0)
          return null;
        return childSeries.First().AsReadOnly();
      }
    }
    public bool AnyChild { get { return FirstChildrenGroup != null; } }

    internal List<List<TimeSeries>> ChildSeries
    {
      get
      {
        if (childSeries == null)
        {
          childSeries = new List<List<TimeSeries>>();
        }
        return childSeries;
      }
    }

    internal bool SamePool(TimeSeries other) { return this.Original.Node.NodeID == other.Original.Node.NodeID; }

    /// <summary>
    /// Picks the first pool that is empty or whose first member shares the child's node ID,
    /// otherwise appends and returns a new empty pool.
    /// </summary>
    internal List<TimeSeries> getCreateChildrenPool(TimeSeries child)
    {
      List<TimeSeries> onePool = ChildSeries.Find(
        list => list.Count == 0 || list.First().SamePool(child)
      );
      if (onePool == null)
      {
        onePool = new List<TimeSeries>();
        this.ChildSeries.Add(onePool);
      }
      return onePool;
    }

    /// <summary>
    /// The parent link is set before pooling; SamePool reads Original.Node on both series, so each
    /// needs it set.
    /// </summary>
    internal void AddChild(TimeSeries child)
    {
      child.ParentSeries = this;
      List<TimeSeries> onePool = getCreateChildrenPool(child);
      onePool.Add(child);

    }
  }
}
