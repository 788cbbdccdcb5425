namespace BeamCommon
{
  /// <summary>
  /// Belong to the same family of enums as ITimeSeriesSampling (Java)
  /// It represents the time series sampling (daily, monthly, ...)
  /// </summary>
  public class SamplingEnum
  {
    /// <summary>
    /// The first argument is the id used for equality and hashing. The second is Period, which is 0
    /// for WEEKLY and YEARLY.
    /// </summary>
    public static readonly SamplingEnum DAILY = new SamplingEnum(7, 7);
    public static readonly SamplingEnum WEEKLY = new SamplingEnum(6, 0);
    public static readonly SamplingEnum MONTHLY = new SamplingEnum(5, 12);
    public static readonly SamplingEnum TRIANNUALLY = new SamplingEnum(4, 3);
    public static readonly SamplingEnum QUARTERLY = new SamplingEnum(3, 4);
    public static readonly SamplingEnum HALF_YEARLY = new SamplingEnum(2, 2);
    public static readonly SamplingEnum YEARLY = new SamplingEnum(1, 0);
    // Used when undefined
    public static readonly SamplingEnum UNKNOWN = new SamplingEnum(0, 0);

    /// <summary>
    /// Initialize the periodicity from the ITimeSeriesSampling (Java)
    /// </summary>
    /// <param name="dataPerYear">Periodicity</param>
    public static SamplingEnum Sampling(int dataPerYear)
    {
      // 365 and 366 both map to DAILY. Any other count, including 0, gives UNKNOWN.
      switch (dataPerYear)
      {
        case 1: return YEARLY;
        case 2: return HALF_YEARLY;
        case 3: return TRIANNUALLY;
        case 4: return QUARTERLY;
        case 12: return MONTHLY;
        case 52: return WEEKLY;
        case 365: return DAILY;
        case 366: return DAILY;
      }
      return UNKNOWN;
    }
  
    private SamplingEnum(int id, int periodicity)
    {
      _id = id;
      _period[0] = periodicity;
    }

    /// <summary>
    /// Get all the periodicities related to the current sampling
    /// </summary>
    public int[] Periods { get { return _period; } }
    
    /// <summary>
    /// Get the periodicity of the current time series sampling
    /// </summary>
    public int Period { get { return _period[0]; } }

    public static bool operator==(SamplingEnum a, SamplingEnum b)
    {
      // This also covers two nulls, which compare equal.
      if (ReferenceEquals(a,b))
      {
        return true;
      }
      // Casting to object avoids recursing into this operator.
      if (((object) a == null) || ((object) b == null))
      {
        return false;
      }
      // Only the id is compared; the periodicity plays no part.
      return a._id == b._id;
    }

    public static bool operator!=(SamplingEnum a, SamplingEnum b)
    {
      return !( a == b );
    }

    public override bool Equals(object other)
    {
      // A non-SamplingEnum argument becomes null and compares unequal.
      return this == (other as SamplingEnum);
    }

    public override int GetHashCode()
    {
      // This matches ==, which also uses only the id.
      return _id;
    }

    /// <summary>
    /// Periods returns this array itself, so writing into it changes Period.
    /// </summary>
    int[] _period = new int[1];
    int _id;
  }

}
