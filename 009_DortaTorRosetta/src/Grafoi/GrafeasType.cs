/*
 * Five targets to choose among: C, PYTHON, MATLAB, CSharp and LegaC.
 */
namespace DortaTor.Rosetta.Grafoi
{
    public enum GrafeasType
    {
        C,
        PYTHON,
        MATLAB,
        CSharp,
        LegaC,
    }
}
