namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// The out-of-the-box fftw3 fftw_plan_r2r_1d call; used by default, no options most FFT packages would want.
    /// </summary>
    public class FFTWAmplitudeSpectrumProvider : IPhaseSpectrumProvider, IAmplitudeSpectrumProvider
    {
        double[] timeDomainData { get; }

        private double[] amplitudeSpectrum { get; set; }
        private double[] phaseSpecturm { get; set; }

        private bool getPhaseSpectrum { get; set; }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="timeDomainData"></param>
        /// <param name="getPhaseSpectrum"></param>
        public FFTWAmplitudeSpectrumProvider(double[] timeDomainData, bool getPhaseSpectrum = false)
        {
            this.timeDomainData = timeDomainData;
            this.getPhaseSpectrum = getPhaseSpectrum;
        }

        /// <summary>
        /// Calcaulte the amplitude spectrum
        /// </summary>
        /// <param name="fftAnalysis">The FFT analysis to perform the transformation on.</param>
        /// <returns>The amplitude spectrum.</returns>
        public double[] GetAmplitudeSpectrum(IFFTAnalysisWrapper fftAnalysis)
        {
            // The transform runs on the first request only; the result is cached afterwards.
            if (amplitudeSpectrum == null)
            {
                GetSpectrum(fftAnalysis);
            }
            return amplitudeSpectrum;
        }

        /// <summary>
        /// Calcaulte the phase spectrum.      
        /// </summary>
        /// <param name="fftAnalysis">The FFT analysis to perform the transformation on.</param>
        /// <returns>The phase spectrum.</returns>
        public double[] GetPhaseSpecturm(IFFTAnalysisWrapper fftAnalysis)
        {
            // The flag stays set, so any later transform in this object also fills the phase.
            getPhaseSpectrum = true;
            if (phaseSpecturm == null)
            {
                GetSpectrum(fftAnalysis);
            }
            return phaseSpecturm;
        }

        private void GetSpectrum(IFFTAnalysisWrapper fftAnalysis)
        {
            // The transform is chosen by the analysis: complex input uses ComplexFFTW, and real
            // input uses RealFFTW.
            if (fftAnalysis.IsComplex)
            {
                if (getPhaseSpectrum)
                {
                    phaseSpecturm = new double[timeDomainData.Length / 2];
                    amplitudeSpectrum = FourierTransforms.ComplexFFTW(timeDomainData, phaseSpecturm);
                }
                else
                {
                    amplitudeSpectrum = FourierTransforms.ComplexFFTW(timeDomainData, null);
                }
            }
            else
            {
                if (getPhaseSpectrum)
                {
                    phaseSpecturm = new double[timeDomainData.Length];
                    amplitudeSpectrum = FourierTransforms.RealFFTW(timeDomainData, phaseSpecturm);
                }
                else
                {
                    amplitudeSpectrum = FourierTransforms.RealFFTW(timeDomainData, null);
                }
            }

            // swap the two halves of the spectrum so that the baseband sits in the middle
            if (Symmetries.SymmetricAboutBaseBand == fftAnalysis.SpectrumSymmetry)
            {
                // Exchanges the halves. For length 8, indices 0..3 swap with 4..7, so the element
                // at 0 moves to 4. With an odd length, the last element stays put.
                int halfArrayLength = amplitudeSpectrum.Length / 2;
                double tempSwapValue = 0;
                double tempSwapPhaseValue = 0;
                for (int i = 0; i < halfArrayLength; i++)
                {
                    // swap
                    tempSwapValue = amplitudeSpectrum[i];
                    amplitudeSpectrum[i] = amplitudeSpectrum[i + halfArrayLength];
                    amplitudeSpectrum[i + halfArrayLength] = tempSwapValue;

                    // The phase is swapped in the same way, so phase and amplitude indices stay
                    // aligned.
                    if (getPhaseSpectrum)
                    {
                        // swap phase spectrum if you are operating on a complex value
                        tempSwapPhaseValue = phaseSpecturm[i];
                        phaseSpecturm[i] = phaseSpecturm[i + halfArrayLength];
                        phaseSpecturm[i + halfArrayLength] = tempSwapPhaseValue;
                    }
                }
            }
        }
    }
}
