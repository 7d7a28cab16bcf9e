namespace DortaTor.Analysis.Fft
{
    /// <summary>
    /// Abstraction of the generation of an amplitude spectrum.
    /// </summary>
    public interface IAmplitudeSpectrumProvider
    {
        /// <summary>
        /// Whether to preserve the original amplitude spectrum for future use.
        /// </summary>
        bool PreserveData { get; set; }
        /// <summary>
        /// The windowing routine to use when generating the amplitude spectrum.
        /// </summary>
        IWindowingRoutine WindowingRoutine { get; set; }
        /// <summary>
        /// Whether to interpret the maxfull scale for the SDP500 or not.
        /// </summary>
        bool UseCgScale { get; set; }
        /// <summary>
        /// Gets the amplitude spectrum.
        /// </summary>
        /// <param name="fftAnalysis">The raw fft analysis parameters</param>
        /// <returns>The scaled amplitude spectrum.</returns>
        double[] GetAmplitudeSpectrum(IFFTAnalysisWrapper fftAnalysis);
    }
}
