namespace FFTAnalysis
{
    /// <summary>
    /// Creates a point source to calculate Spur amplitudes (spur bands tend to spread out because of this phenomenon)
    /// </summary>
    /// <typeparam name="T"> the type of Fourier data you have </typeparam>
    public class SpectralLeakageSpurAmplitudeCalc<T> : BaseSpurAmplitudeCalc<T> where T : IHasNoiseConcept
    {
        /// <summary>
        /// when calculating SpurAmplitudes, and the amplitude spectrum shows a peak, how much of the adjacent bins
        /// should you expect to be due to side effects of DFT? This is the answer to that question.
        /// </summary>
        private double spectralLeakageCompensationRadiusAsFraction { get; }

        /// <inheritdoc/>
        public SpectralLeakageSpurAmplitudeCalc(double spectralLeakageCompensationRadiusAsFraction)
        {
            // A fraction of the spectrum length, not a bin count; AmplitudeCone turns it into a
            // radius in bins.
            this.spectralLeakageCompensationRadiusAsFraction = spectralLeakageCompensationRadiusAsFraction;
        }

        /// <inheritdoc/>
        public override double CalculateSpurAmplitude(T fftAnalysis, ISpur spur)
        {
            // the bounds of the spur cone
            int fromBin;
            int toBin;
            //populate them now.
            AmplitudeCone(fftAnalysis, spur.CenterBin, out fromBin, out toBin);
            //sum the bins of the cone and correct for the noise floor.
            return SpectralAnalysis.SumBinsAndSubtractNoise(fftAnalysis.OriginalAmplitudeSpectrumDoNotMutate, spur.CenterBin, fromBin, toBin, fftAnalysis.AvgBinNoise);
        }


        /// <inheritdoc/>
        public override void AmplitudeCone(T fftAnalysis, int centerBin, out int leftBin, out int rightBin)
        {
            // determine a radius which compensates for spectral leakage
            int spectralLeakageChannelCount = (int)(fftAnalysis.AmplitudeSpectrumLength * spectralLeakageCompensationRadiusAsFraction);
            // return the leftBin of the spur cone
            leftBin = centerBin - spectralLeakageChannelCount;
            // return the rightBin of the spur cone
            rightBin = centerBin + spectralLeakageChannelCount;
        }
    }
}
