using System.Collections.Generic;
using System.Linq;

namespace BeamCommon
{
  public class LabelingTS 
  {
    public enum Labels 
    {
      /// <summary>
      /// The time series is discontinued
      /// </summary>
      Discontinued = 0,

      /// <summary>
      /// The time series is smooth (can be used for holt winters and arima)
      /// </summary>
      Smooth,

      /// <summary>
      /// The time series is intermittent
      /// </summary>
      Intermittent,

      /// <summary>
      /// The time series is undefined
      /// </summary>
      Unknown,
    };

  public static bool HANDLE_DISCONTINUED = true;

  /// <summary>
  /// Identify the type of a given ITimeSeries (smooth or intermittent)
  /// The smooth/intermittent label is added to the time series when save is true.
  /// </summary>
  public static Labels Label(ITimeSeries series, bool save = false)
    {
      Labels label;

      // We check the last year of ending 0 values
      int check = int.MaxValue;
      if (series.Sampling == SamplingEnum.MONTHLY) check = 13;
      else if (series.Sampling == SamplingEnum.WEEKLY) check = 54;
      else if (series.Sampling == SamplingEnum.DAILY) check = 367;
      else if (series.Sampling == SamplingEnum.QUARTERLY) check = 5;

      // First check if the time series is discontinued
      if (HANDLE_DISCONTINUED && !series.Observations.Reverse().Take(check).Any(a => a != 0))
      {
        label = Labels.Discontinued;
      }
      else
      {
        // Second check from the ADI
        label = ADILabel(series.Observations);
      }

      // TsLabel is written only when save is true.
      if (save) series.TsLabel = label;
      return label;

    }

    [System.Obsolete("Please update your code to use ITimeSeries instead of the Observations")]
    public static Labels Label(IEnumerable<double> data)
    {
      // This skips the discontinued check, so only the ADI rule applies.
      return ADILabel(data);
    }

    /// <summary>
    /// j counts the intervals after the first nonzero value, and sumADI counts those with at most
    /// one zero between them. A trailing zero run counts as one interval. Example:
    /// 0,5,0,0,3,4,0,0,0 gives j=3 and sumADI=1; since 1 &lt; 2 the series is Intermittent.
    /// </summary>
    private static Labels ADILabel(IEnumerable<double> data)
    {
      var y = data.SkipWhile(a => a == 0);
      int curr_y = 0;
      int j = 0; 
      int sumADI = 0;
      
      foreach (var x in y.Skip(1))
      {
        if (x == 0)
        {
          curr_y++;
          continue;
        }

        if (curr_y <= 1) sumADI++;

        j++;

        if (curr_y != 0) curr_y = 0;
      }

      if (curr_y != 0)
      {
        if (curr_y <= 1) sumADI++;
        j++;
      }

      // Intermittent needs fewer than half short intervals and at least two intervals. Empty or
      // all-zero data gives j=0 and Smooth.
      if (sumADI < (j + 1) / 2 && j >= 2) return Labels.Intermittent;

      return Labels.Smooth;
    }

  }
}
