namespace FFTAnalysis
{
    /// <summary>
    /// provides an AmplitudeSpectrum from an IHasTimeDomainData
    /// it calculates it with the FourierTransforms.RealFFTW function
    /// </summary>
    /// <typeparam name="T">something that has time domain data</typeparam>
    /// <seealso cref="IAmplitudeSpectrumProvider{T}"/>
    /// <seealso cref="FourierTransforms.RealFFTW(double[])"/>
    public class FFTWAmplitudeSpectrumProvider<T> : IAmplitudeSpectrumProvider<T>
    where T : IHasTimeDomainData
    {
        ///<inheritdoc/>
        public double[] GetAmplitudeSpectrum(T analysisState)
        {

            // The transform receives a clone so the stored time domain data is never modified.
            double[] timeDomainDataCopy = analysisState.TimeDomainData.Clone() as double[];
            // IsComplex picks between the complex and real transform.
            return analysisState.IsComplex ? FourierTransforms.ComplexFFTW(timeDomainDataCopy) : FourierTransforms.RealFFTW(timeDomainDataCopy);
        }
    }
}
