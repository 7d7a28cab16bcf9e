/*
 * Finds the left and right bins around a spur; CalculateSpurAmplitudeCone in NToneFFTAnalysis
 * forwards here.
 */
namespace DortaTor.Analysis.Fft
{
    public interface ISpurAmplitudeCalc<T> where T : IFFTAnalysisWrapper
    {
        void AmplitudeCone(T fftAnalysis, ISpur spur, out int leftBin, out int rightBin);
    }
}
