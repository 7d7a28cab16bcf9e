/*
 * Internal enum naming four spur categories: harmonic, DC, fundamental and worst other.
 */
namespace DortaTor.Csa.Analysis.Enumerations
{
    enum SpurType
    {
        Harmonic,
        DC,
        Fundamental,
        WorstOther
    }
}
