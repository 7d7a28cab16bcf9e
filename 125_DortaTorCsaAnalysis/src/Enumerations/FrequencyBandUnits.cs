/*
 * Units a frequency band is expressed in: FFT bins or MHz.
 */
namespace DortaTor.Csa.Analysis.Enumerations
{
    public enum FrequencyBandUnits
    {
        Bins, 
        MHz
    }
}
