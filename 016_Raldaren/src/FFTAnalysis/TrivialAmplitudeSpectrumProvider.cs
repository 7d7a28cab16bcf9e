namespace FFTAnalysis
{
    /// <summary>
    /// an amplitude spectrum provider which doesn't actually provide a new amplitude spectrum,
    /// it just returns what you gave it in the constructor
    /// </summary>
    /// <typeparam name="T">something that has time domain data</typeparam>
    /// <seealso cref="IAmplitudeSpectrumProvider{T}"/>
    /// <seealso cref="FreeFFTAmplitudeSpectrumProvider{T}"/>
    /// <seealso cref="FFTWAmplitudeSpectrumProvider{T}"/>
    public class TrivialAmplitudeSpectrumProvider<T> : IAmplitudeSpectrumProvider<T>
    where T : IFFTAnalysisWrapper
    {
        /// <summary>
        /// The array given to the constructor is returned as is with no copy, so callers share it.
        /// </summary>
        private double[] amplitudeSpectrum { get; }
        public TrivialAmplitudeSpectrumProvider(double[] alreadyCalculatedAmplitudeSpectrum) { amplitudeSpectrum = alreadyCalculatedAmplitudeSpectrum; }

        ///<inheritdoc/>
        public double[] GetAmplitudeSpectrum(T wrapper) { return amplitudeSpectrum; }
    }
}
