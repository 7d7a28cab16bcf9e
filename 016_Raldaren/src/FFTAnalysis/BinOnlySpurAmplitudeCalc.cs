/*
 * Spur amplitude strategy that reads only the value of the center bin. It reports a cone whose
 * left and right bounds both equal that bin, so each spur spans exactly one bin.
 */
namespace FFTAnalysis
{
    public class BinOnlySpurAmplitudeCalc<T> : ISpurAmplitudeCalc<T> where T : IFFTAnalysisWrapper
    {
        public double CalculateSpurAmplitude(T fftAnalysis, ISpur spur)
        {
            return fftAnalysis.GetBinValue(spur.CenterBin);
        }

        public void AmplitudeCone(T fftAnalysis
            , ISpur spur, out int leftBin, out int rightBin)
        {
            leftBin = spur.CenterBin;
            rightBin = spur.CenterBin;
        }

        public void AmplitudeCone(T fftAnalysis
            , int centerBin, out int leftBin, out int rightBin)
        {
            leftBin = centerBin;
            rightBin = centerBin;
        }
    }
}
