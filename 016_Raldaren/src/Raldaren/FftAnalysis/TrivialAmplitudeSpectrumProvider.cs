namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// This provider takes in already-calculated amplitude spectra and returns these as a result out of GetAmplitudeSpectrum.
    /// </summary>
    public class TrivialAmplitudeSpectrumProvider : IAmplitudeSpectrumProvider
    {
        private double[] amplitudeSpectrum { get; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="alreadyCalculatedAmplitudeSpectrum">The spectrum which GetAmplitudeSpectrum will have to return.</param>
        public TrivialAmplitudeSpectrumProvider(double[] alreadyCalculatedAmplitudeSpectrum)
        {
            amplitudeSpectrum = alreadyCalculatedAmplitudeSpectrum;
        }

        /// <summary>
        /// Returns the trivial, already-calculated spectrum
        /// </summary>
        /// <returns>The already-calculated spectrum</returns>
        public double[] GetAmplitudeSpectrum(IFFTAnalysisWrapper fftAnalysis)
        {
            // Returns the same array given to the constructor, not a copy, and ignores
            // fftAnalysis. Changes a caller makes to it are seen by every later call.
            return amplitudeSpectrum;
        }
    }
}
