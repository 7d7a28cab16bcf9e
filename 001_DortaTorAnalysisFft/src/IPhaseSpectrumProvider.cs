namespace DortaTor.Analysis.Fft
{
    /// <summary>
    /// Extends the IAmplitudeSpectrumProvider interface by adding phase support if required.
    /// </summary>
    public interface IPhaseSpectrumProvider : IAmplitudeSpectrumProvider
    {
        /// <summary>
        /// Called only where phase support is required; returns the phase for each bin.
        /// </summary>
        double[] GetPhaseSpectrum(IFFTAnalysisWrapper fftAnalysis);
    }
}
