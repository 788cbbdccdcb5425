using System.Collections.Generic;

namespace BeamCommon
{
    public interface ICovariate
    {
        IEnumerable<double> X { get; }
        bool Locked { get; }
        int Lag { get; }
        int MasterID { get; }
        int ID { get; }
    }
}
