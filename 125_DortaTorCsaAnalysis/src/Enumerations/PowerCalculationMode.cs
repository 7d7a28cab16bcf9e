/*
 * Role a band's power takes in the analysis, from reference tone to noise.
 */
namespace DortaTor.Csa.Analysis.Enumerations
{
    public enum PowerCalculationMode
    {
        Reference, 
        Harmonic,
        SpurExclude,
        SpurInclude,
        Noise, 
        Remove,
        Custom
    }
}
