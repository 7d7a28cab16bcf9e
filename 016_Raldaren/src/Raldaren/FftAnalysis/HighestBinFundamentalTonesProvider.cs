using System.Collections.Generic;
using System.Linq;

namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// This spur provider calculates fundamental tones that are the spectral lines you ask for with the highest amplitude.
    /// </summary>
    public class HighestBinFundamentalTonesProvider : IFundamentalTonesProvider
    {
        private int numberOfTones { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="numberOfTones">The number of tones which have the greatest amplitudes of all spectral lines in the spectrum, excluding the DC spur.</param>
        public HighestBinFundamentalTonesProvider(int numberOfTones)
        {
            this.numberOfTones = numberOfTones;
        }

        /// <summary>
        /// Takes the n bins which are tallest
        /// </summary>
        /// <param name="fftAnalysis">The fft analysis to work on.</param>
        /// <returns>An array of FundamentalTones</returns>
        public double[] GetFundamentalTones(IFFTAnalysisWrapper fftAnalysis)
        {
            // Note: this algorithm assumes that no fundamental will be on or within one bin of the DC Tone
            double[] fundamentalTones = new double[numberOfTones];

            // The DC band is excluded first. Each tone found is then added to the exclusions so
            // that the next pass finds the next tallest bin outside it.
            var exceptions = new List<ISpur>();
            exceptions.Add(new AmplitudelessSpur(fftAnalysis, fftAnalysis.DCFrequency, "Temp DC Spur", SpurTypes.DC));
            for (int j = 0; j < numberOfTones; j++)
            {
                int maxBin = SpectralAnalysis.IndexOfMaxExcept(fftAnalysis, exceptions.ToArray());
                double rawFrequency = fftAnalysis.BinLocationToFrequency(maxBin);
                ISpur maxSpur = new AmplitudelessSpur(fftAnalysis, rawFrequency, "Temp", SpurTypes.Fundamental);
                // The bin frequency is mapped back through the inverse transform, so tones are
                // reported on the input side, like the fixed provider's tones.
                double maxUntransformedFrequency = fftAnalysis.InverseTransform(rawFrequency);
                fundamentalTones[j] = maxUntransformedFrequency;
                exceptions.Add(maxSpur);
            }

            return fundamentalTones;
        }
    }
}
