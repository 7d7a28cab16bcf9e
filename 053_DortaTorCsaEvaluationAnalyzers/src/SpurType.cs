/*
 * Spur categories whose explicit values fix each member's underlying integer.
 */
namespace DortaTor.Csa.Evaluation.Analyzers
{
    public enum SpurType
    {
        Harmonic = 0,
        DC = 1,
        Fundamental = 2,
        WorstOther = 3,
        Unknown = 4
    }
}
