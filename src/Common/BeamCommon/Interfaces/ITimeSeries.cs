using System.Collections.Generic;
using System.Security.Cryptography;

namespace BeamCommon
{
    public interface ITimeSeries
    {
        IEnumerable<ICovariate> Covariates { get; }
        IEnumerable<double> Observations { get; }
        SamplingEnum Sampling { get; set; }
        bool PositiveForecasts { get; set; }
        LabelingTS.Labels TsLabel { get; set; }
        void AddOutlier(IEnumerable<int> index, int d, int D);
    }
}
