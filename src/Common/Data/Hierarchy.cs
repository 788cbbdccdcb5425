using System;
using System.Collections.Generic;
using System.Linq;

namespace BeamCommon {
  /// <summary>
  /// This interface provide covariates information.
  /// </summary>
  public interface ICovariate {
    /// <summary>
    /// Contains the covariate dataw
    /// </summary>
    IEnumerable<Double> X { get; }
    /// <summary>
    /// Determines wheter model estimation should be based on this variable.
    /// Models not respecting this variable should notify the user (i.e. exceptions or warning, logging, adding an error state, etc.)
    /// </summary>
    bool Locked { get; }
    /// <summary>
    /// It is a suggestion of the maximum lag to take on account for this variable.
    /// </summary>
    int Lag { get; }
    /// <summary>
    /// This ID must allow to group covariates that point to the same covariate.
    /// E.g. Location 25 is related to correlation "Normal Weather"; but Loc 30
    /// can also be related to "Normal Weather", if it does they must be treated uniquely.
    /// </summary>
    int MasterID { get; }
    /// <summary>
    /// The ID of the covariate in the context of the time series to which it belongs. Cannot be shared with other time series.
    /// </summary>
    int ID { get; }
  }

  /// <summary>
  /// Immutable after construction. X keeps the given sequence reference, so a lazy query passed in
  /// is re-evaluated on each read.
  /// </summary>
  public class SimpleCovariate : ICovariate {
    IEnumerable<double> _X;
    bool _Locked;
    int _Lag;
    int _MasterID;
    int _ID;

    public SimpleCovariate(IEnumerable<double> X, int id=0, int masterId=0, bool locked=false, int lag=2) {
      _Lag = lag;
      _X = X;
      _Locked = locked;
      _MasterID = masterId;
      _ID = id;
    }
    public int ID { get { return _ID; } }
    public int MasterID { get { return _MasterID; } }
    public IEnumerable<double> X { get { return _X; } }
    public bool Locked { get { return _Locked; } }
    public int Lag { get { return _Lag; } }
  }

  /// <summary>
  /// The ITimeSeries interface defines the basic properties of an object representing a time series.
  /// The Neutral framework is build using the assumption that time series are represented by a set of
  /// covariates and by a set of observations. This interface allow to mix and join different implementations
  /// as long as they follow this class structure.
  /// </summary>
  public interface ITimeSeries {
    /// <summary>
    /// Represent the observed values of the time series.
    /// </summary>
    IEnumerable<Double> Observations { get; set; }
    /// <summary>
    /// Represent the sampling size. 12 for monthly; 52 for weekly, etc.
    /// </summary>
    SamplingEnum Sampling { get; set; }
    /// <summary>
    /// Represent covariates that are observable for the same period of the time series.
    /// </summary>
    IEnumerable<ICovariate> Covariates { get; }
    /// <summary>
    /// Determines if forecasts must be thresholded by zero withing a given model, method, or algorithm that use this
    /// time series.
    /// </summary>
    bool PositiveForecasts { get; set; }
    /// <summary>
    /// This field denotes if this time series are Smooth, Erratic, or Discontinued. Models or algorithms that
    /// use this time series can change this value without explicitly but communicating it to deceven the user.
    /// </summary>
    LabelingTS.Labels TsLabel { get; set; }

    /// <summary>
    /// Adds an outlier to the time series
    /// </summary>
    /// <param name="index">Ordered index of the time series where the outlier effect is being indicated</param>
    /// <param name="d">Non seasonal factor. If 0 no seasonal factor exists</param>
    /// <param name="D">Seasonal factor. If 0 no non seasonal factor exists</param>
    void AddOutlier(IEnumerable<int> index, int d, int D);
  }

  /// <summary>
  /// Convenient structural that holds the Mean Absolute Scaled Error, Mean Absolute Error, Mean Absolute Prediction Error,
  /// Forecasts, upper confidence and lower confidence intervals.
  /// </summary>
  public class ForecastSeries {
    /// <summary>
    /// Neither constructor sets this field, so it stays null unless assigned directly.
    /// </summary>
    public IEnumerable<Double> OriginalForecast;

    IEnumerable<Double> forecasted;
    IEnumerable<Double> upperConfidence;
    IEnumerable<Double> lowerConfidence;
    IEnumerable<Double> mase;
    IEnumerable<Double> mae;
    IEnumerable<Double> mape;

    /// <summary>
    /// Mean Absolute Scaled Error
    /// </summary>
    public IEnumerable<Double> MASE
    {
      get { return mase; }
      set { mase = value; }
    }
    /// <summary>
    /// Mean Absolute Error
    /// </summary>
    public IEnumerable<Double> MAE
    {
      get { return mae; }
      set { mae = value; }
    }
    /// <summary>
    /// Mean Absolute Prediction Error
    /// </summary>
    public IEnumerable<Double> MAPE
    {
      get { return mape; }
      set { mape = value; }
    }

    /// <summary>
    /// Forecasts
    /// </summary>
    public IEnumerable<Double> Forecasted
    {
      get { return forecasted; }
      set { forecasted = value; }
    }
    /// <summary>
    /// Lower Confidence Interval
    /// </summary>
    public IEnumerable<Double> LowerConfidence {
      get { return lowerConfidence; }
      set { lowerConfidence = value; }
    }
    /// <summary>
    /// Upper Confidence Interval
    /// </summary>
    public IEnumerable<Double> UpperConfidence {
      get { return upperConfidence; }
      set { upperConfidence = value; }
    }

    public ForecastSeries() { }
    /// <summary>
    /// The same confidence sequence becomes both the lower and the upper bound.
    /// </summary>
    public ForecastSeries(IEnumerable<Double> forecasts, IEnumerable<Double> confidence,
      IEnumerable<Double> mase = null) {
        this.forecasted = forecasts;
        this.lowerConfidence = confidence;
        this.upperConfidence = confidence;
        this.mase = mase;
    }
    public ForecastSeries(IEnumerable<Double> forecasts, 
      IEnumerable<Double> lower, IEnumerable<Double> upper,
      IEnumerable<Double> mase = null) {
        this.forecasted = forecasts;
        this.lowerConfidence = lower;
        this.upperConfidence = upper;
        this.mase = mase;
    }
  }

}

namespace BeamCommon.Test {
  public class Assert {
    public static void True(bool val) {
      if (!val) throw new Exception("Expected true, got false");
    }
    public static void False(bool val) {
      if (val) throw new Exception("Expected false, got true");
    }
    public static void Equals(int expected, int real) {
      if (expected != real) throw new Exception("Expected " + expected + ", got " + real);
    }
    public static void Equals<T>(IEnumerable<T> expected, IEnumerable<T> real) {
      if (!expected.SequenceEqual(real))
        throw new Exception("Expected [" + string.Join(", ", expected) + "], got [" + string.Join(", ", real) + "]");
    }
    /// <summary>
    /// Lengths are compared first because Zip stops at the shorter sequence. A NaN difference
    /// fails, since NaN &lt;= EPS is false. The default EPS only lets practically identical values
    /// pass.
    /// </summary>
    public static void Equals(IEnumerable<double> expected, IEnumerable<double> real, double EPS = 5e-323) {
      if (expected.Count() != real.Count() || expected.Zip(real, (e, r) => Math.Abs(e - r)).Any(d => !(d <= EPS)))
        throw new Exception("Expected [" + string.Join(", ", expected) + "] within " + EPS + ", got [" + string.Join(", ", real) + "]");
    }
    /// <summary>
    /// Requires the exact runtime type, so a subclass instance or null fails.
    /// </summary>
    public static void Type(Object obj, Type type) {
      if (obj == null || obj.GetType() != type)
        throw new Exception("Expected type " + type + ", got " + (obj == null ? "null" : obj.GetType().ToString()));
    }
    /// <summary>
    /// Null always passes.
    /// </summary>
    public static void NotType(Object obj, Type type) {
      if (obj != null && obj.GetType() == type) throw new Exception("Expected a type other than " + type);
    }
  }
}
