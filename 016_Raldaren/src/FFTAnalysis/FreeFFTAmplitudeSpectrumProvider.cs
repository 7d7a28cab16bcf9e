namespace FFTAnalysis
{
    /// <summary>
    /// provides an AmplitudeSpectrum from an IHasTimeDomainData
    /// it calculates it with the FourierTransforms.RealFreeFFT function
    /// </summary>
    /// <typeparam name="T">something that has time domain data</typeparam>
    /// <seealso cref="IAmplitudeSpectrumProvider{T}"/>
    /// <seealso cref="FourierTransforms.RealFreeFFT(double[])"/>
    public class FreeFFTAmplitudeSpectrumProvider<T> : IAmplitudeSpectrumProvider<T>
    where T : IHasTimeDomainData
    {
        ///<inheritdoc/>
        public double[] GetAmplitudeSpectrum(T analysisState)
        {
            // The FFT routines receive a clone so the analysis's own time domain data stays
            // unchanged.
            double[] timeDomainDataCopy = analysisState.TimeDomainData.Clone() as double[];
            // IsComplex selects the complex transform; otherwise the data is treated as a real
            // signal.
            return analysisState.IsComplex ? FourierTransforms.ComplexFreeFFT(timeDomainDataCopy) : FourierTransforms.RealFreeFFT(timeDomainDataCopy);
        }
    }
}
