/*
 * Enumerates five model values, from NAIVE first to ALL last.
 */
namespace BeamCommon.IData
{
    public enum ModelsEnum
    {
        NAIVE, SNAIVE, NOSBA, COVARIATES, ALL
    };
}
