/*
 * Plain data holders describe the input to a learning step over a hierarchy of time series, with
 * no logic beyond getters and setters. BtsLearningCls owns the node list, the covariates keyed by
 * id and the global settings. Each NodeCls holds its series, and each TsCls points back to its
 * node and parent series and names its covariates by keys into CovariatesDictionary. Nothing keeps
 * these links consistent: setting TsCls.Node does not add the series to that node's TsList, so
 * both sides have to be set by the caller.
 */
using System.Collections.Generic;

namespace BeamTSL.BtsLearning
{
  public enum TsSamplingEnum { Annual, Biannual, Triannual, Quarterly, Monthly, Weekly, Daily }

  public enum TsTypeEnum { Discontinuous, Intermittent, Venture }

  public enum BtsGlobalMethodEnum { Automatic, SNaive, Naive }

  public enum OutlierNatureEnum { None, Seasonal, Regular, RegularAndSeasonal }

  public enum BtsForecastNegativeValuesModeEnum { AlwaysAllow, NeverAllow }

  /// <summary>
  /// Learning input: the nodes of the hierarchy with their series, the covariates and the global settings.
  /// </summary>
  public class BtsLearningCls
  {
    /// <summary>
    /// Collections start empty rather than null, and the setters store the caller's reference, so
    /// later changes to a list or dictionary passed in also show up here.
    /// </summary>
    private List<NodeCls> nodes = new List<NodeCls>();
    private Dictionary<int, CovariateCls> covariatesDictionary = new Dictionary<int, CovariateCls>();
    /// <summary>
    /// Enum fields have no initialiser, so a new instance starts with the first member of each
    /// enum: Automatic, AlwaysAllow and Annual.
    /// </summary>
    private BtsGlobalMethodEnum globalMethod;
    private BtsForecastNegativeValuesModeEnum forecastNegativeValuesMode;
    private TsSamplingEnum tsSampling;

    public List<NodeCls> Nodes
    {
      get { return nodes; }
      set { nodes = value; }
    }

    /// <summary>
    /// Covariates of the input by covariate id
    /// </summary>
    public Dictionary<int, CovariateCls> CovariatesDictionary
    {
      get { return covariatesDictionary; }
      set { covariatesDictionary = value; }
    }

    public BtsGlobalMethodEnum GlobalMethod
    {
      get { return globalMethod; }
      set { globalMethod = value; }
    }

    public BtsForecastNegativeValuesModeEnum ForecastNegativeValuesMode
    {
      get { return forecastNegativeValuesMode; }
      set { forecastNegativeValuesMode = value; }
    }

    public TsSamplingEnum TsSampling
    {
      get { return tsSampling; }
      set { tsSampling = value; }
    }
  }

  /// <summary>
  /// A node of the hierarchy and the series that belong to it
  /// </summary>
  public class NodeCls
  {
    private int nodeID;
    private NodeCls parentNode;
    private List<TsCls> tsList = new List<TsCls>();

    public int NodeID
    {
      get { return nodeID; }
      set { nodeID = value; }
    }

    /// <summary>
    /// Null for the root node
    /// </summary>
    public NodeCls ParentNode
    {
      get { return parentNode; }
      set { parentNode = value; }
    }

    public List<TsCls> TsList
    {
      get { return tsList; }
      set { tsList = value; }
    }
  }

  public class TsCls
  {
    private int tsID;
    private TsCls parentTS;
    private NodeCls node;
    /// <summary>
    /// No initialiser, so this stays null until assigned, unlike the dictionary beside it.
    /// </summary>
    private double[] observedValues;
    /// <summary>
    /// Keys are master ids, so a series holds at most one covariate per master id.
    /// </summary>
    private Dictionary<int, int> covariatesID = new Dictionary<int, int>();
    /// <summary>
    /// Defaults to Discontinuous when not set.
    /// </summary>
    private TsTypeEnum tsType;

    public int TSID
    {
      get { return tsID; }
      set { tsID = value; }
    }

    /// <summary>
    /// Null for a series at the top of the hierarchy
    /// </summary>
    public TsCls ParentTS
    {
      get { return parentTS; }
      set { parentTS = value; }
    }

    public NodeCls Node
    {
      get { return node; }
      set { node = value; }
    }

    public double[] ObservedValues
    {
      get { return observedValues; }
      set { observedValues = value; }
    }

    /// <summary>
    /// Covariates of the series: master id to covariate id (key of BtsLearningCls.CovariatesDictionary)
    /// </summary>
    public Dictionary<int, int> CovariatesID
    {
      get { return covariatesID; }
      set { covariatesID = value; }
    }

    public TsTypeEnum TStype
    {
      get { return tsType; }
      set { tsType = value; }
    }
  }

  public class CovariateCls
  {
    private double[] covariate;
    /// <summary>
    /// A new covariate is unforced, has MaxLag 0 and a null tsCovariate array until these are set.
    /// </summary>
    private bool forced;
    private int maxLag;

    public double[] tsCovariate
    {
      get { return covariate; }
      set { covariate = value; }
    }

    public bool Forced
    {
      get { return forced; }
      set { forced = value; }
    }

    public int MaxLag
    {
      get { return maxLag; }
      set { maxLag = value; }
    }
  }

  public class OutlierType
  {
    /// <summary>
    /// Null until assigned, unlike the collections in the other classes, and Nature defaults to
    /// None.
    /// </summary>
    private List<int> eventPeriodIDs;
    private OutlierNatureEnum nature;

    public List<int> EventPeriodIDs
    {
      get { return eventPeriodIDs; }
      set { eventPeriodIDs = value; }
    }

    public OutlierNatureEnum Nature
    {
      get { return nature; }
      set { nature = value; }
    }
  }
}
