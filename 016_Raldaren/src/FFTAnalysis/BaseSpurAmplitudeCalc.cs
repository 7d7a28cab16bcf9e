namespace FFTAnalysis
{
    /// <summary>
    /// this is so we don't end up overriding things where we don't need to
    /// </summary>
    public abstract class BaseSpurAmplitudeCalc<T> : ISpurAmplitudeCalc<T> where T : IFFTAnalysisWrapper
    {
        public abstract void AmplitudeCone(T fftAnalysis, int centerBin, out int leftBin, out int rightBin);

        public abstract double CalculateSpurAmplitude(T fftAnalysis, ISpur spur);

        /// see <see cref="ISpurAmplitudeCalc{T}.AmplitudeCone(T, ISpur, out int, out int)"> SpurAmplitudeCalc.AmplitudeCone</see>
        public void AmplitudeCone(T fftAnalysis, ISpur spur, out int leftBin, out int rightBin)
        { AmplitudeCone(fftAnalysis, spur.CenterBin, out leftBin, out rightBin); }
    }
}
