using System;
using System.Collections.Generic;

namespace BeamCommon
{
  /// <summary>
  /// Plain in-memory ITimeSeries. Covariates and Outliers stay null until the first matching Add
  /// call.
  /// </summary>
  public class SimpleSeries : ITimeSeries
  {
    public SimpleSeries ( IEnumerable<double> Y = null, SamplingEnum sampling = null, bool positive=false, LabelingTS.Labels label = LabelingTS.Labels.Unknown)
    {
      this.Y = Y;
      this.sampling = sampling;
      this.positiveForecasts = positive;
      this.label = label;
      // A null sampling becomes UNKNOWN, so Sampling is non-null after construction; the setter
      // still accepts null.
      this.sampling = sampling == null ?SamplingEnum.UNKNOWN: sampling;

    }

    private List<ICovariate> covariates;

    /// <summary>
    /// The sequence is kept as passed, so a lazy sequence is enumerated again on every read, e.g.
    /// by LabelingTS.
    /// </summary>
    private IEnumerable<double> Y;
    SamplingEnum sampling;
    bool positiveForecasts;
    LabelingTS.Labels label;

    List<IEnumerable<int>> indices;
    int d, D;

    /// <summary>
    /// Observations of the current time series
    /// </summary>
    public IEnumerable<double> Observations
    {
      get
      {
        return Y;
      }
      set
      {
        Y = value;
      }
    }

    /// <summary>
    /// Sampling (daily, monthly, ...) or periodicity of the current time series
    /// </summary>
    public SamplingEnum Sampling
    {
      get
      {
        return sampling;
      }
      set
      {
        sampling = value;
      }
    }

    /// <summary>
    /// Return true if the time series covers only positive integers
    /// </summary>
    public bool PositiveForecasts
    {
      get
      {
        return positiveForecasts;
      }
      set
      {
        positiveForecasts = value;
      }
    }

    public LabelingTS.Labels TsLabel
    {
      get
      {
        return label;
      }

      set
      {
        label = value;
      }
    }

    /// <summary>
    /// All covariates
    /// </summary>
    public IEnumerable<ICovariate> Covariates { get { return covariates; } }

    /// <summary>
    /// Shortcut to add a covariate containing only values
    /// (locked = false)
    /// </summary>
    public void AddCovariate(IEnumerable<double> covariate, int id = 0, int masterid = 0, bool locked = false)
    {
      // Before the first add, Covariates returns null rather than an empty sequence.
      if (covariates == null) covariates = new List<ICovariate>();
      covariates.Add(new SimpleCovariate(covariate, id: id, masterId: masterid, locked: locked));
    }

    /// <summary>
    /// Add a new covariate (cannot be null)
    /// </summary>
    public void AddCovariate(ICovariate covariate)
    {
      if (covariates == null) covariates = new List<ICovariate>();
      // A null covariate is not rejected here.
      covariates.Add(covariate);
    }

    /// <summary>
    /// Current Index of Outliers
    /// </summary>
    public List<IEnumerable<int>> Outliers
    {
      get
      {
        return indices;
      }
    }

    /// <summary>
    /// Add a list of outliers (contains the current index of the outliers)
    /// d and D repesents the name of the corresponding treatment
    /// </summary>
    public void AddOutlier(IEnumerable<int> index, int d, int D)
    {
      // Outliers is null until this first runs.
      if (indices == null) indices = new List<IEnumerable<int>>();
      indices.Add(index);
      // Each call overwrites d and D, so only the last pair is kept.
      this.d = d;
      this.D = D;
    }
  }
}
