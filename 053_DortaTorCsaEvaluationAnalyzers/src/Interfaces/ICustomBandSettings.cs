/*
 * Holds two fundamental values and bin counts for the fundamental, harmonic, DC and worst-other
 * bands.
 */
namespace DortaTor.Csa.Evaluation.Analyzers.Interfaces
{
    public interface ICustomBandSettings
    {
        double Fundamental1 { get; set; }
        double Fundamental2 { get; set; }
        int FundamentalBins { get; set; }
        int HarmonicBins { get; set; }
        int DcBins { get; set; }
        int WorstOtherBins { get; set; }
    }
}
