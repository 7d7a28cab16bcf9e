namespace Raldaren.FftAnalysis
{
    // All spur amplitude calcs calculate amplitude cones.
    public interface ISpurAmplitudeCalc<T> where T : IFFTAnalysisWrapper
    {
        void AmplitudeCone(T fftAnalysis, ISpur spur, out int leftBin, out int rightBin);
    }
}
