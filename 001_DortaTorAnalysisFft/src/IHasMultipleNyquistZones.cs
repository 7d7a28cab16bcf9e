/*
 * Analysis contract that adds a count of Nyquist zones.
 */
namespace DortaTor.Analysis.Fft
{
    public interface IHasMultipleNyquistZones : IFFTAnalysisWrapper
    {
        int NyquistZones { get; }
    }
}
