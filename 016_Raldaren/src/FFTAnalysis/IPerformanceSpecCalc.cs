/*
 * Strategy that computes one labeled figure from an analysis; the enum names two choices of spur
 * amplitude calculator.
 */
namespace FFTAnalysis
{
    public enum SpurAmplitudeCalculators { BinOnly, SpectralLeakageCompensation }
    public interface IPerformanceSpecCalc<T>
        where T : IFFTAnalysisWrapper
    {
        double Calculate(T fftAnalysis);
        string Label { get; }
    }
}
