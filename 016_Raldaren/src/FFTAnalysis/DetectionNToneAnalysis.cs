using FFTAnalysis.Interfaces;

namespace FFTAnalysis
{
    /// <summary>
    /// This analysis type tries to determine the test frequencies by looking at the FFT
    /// and can be useful for some low fundamental frequencies
    /// </summary>
    public class DetectionNToneAnalysis : TypicalNToneAnalysis
    {
        /// <summary>
        /// the input frequencies are detected from the data
        /// </summary>
		public double[] DetectedInputFrequencies { get; }

        /// <summary>
        /// Fundamentals are passed as null to the base and filled in by detection afterwards, so
        /// nothing that needs them may run before this constructor finishes.
        /// </summary>
        public DetectionNToneAnalysis(IFrequencyTransformer frequencyTransformer,
            IAmplitudeSpectrumProvider<TypicalNToneAnalysis> amplitudeSpectrumProvider,
            ISpectrumIteratorProvider<TypicalNToneAnalysis> spectrumIteratorProvider,
            ISpurAmplitudeCalc<TypicalNToneAnalysis> spurAmplitudeCalculator,
            ISpurProvider<TypicalNToneAnalysis> spurProvider,
            ILargestSpurCalc<TypicalNToneAnalysis> largestSpurAmplitudeCalc,
            IPerformanceSpecCalc<TypicalNToneAnalysis> thdCalc,
            IPerformanceSpecCalc<TypicalNToneAnalysis> inconstantErrorCalc,
            INoiseFloorCalc<TypicalNToneAnalysis> noiseFloorCalc,
            double[] timeDomainData,
            int numberOfTones,
            double fullScaleAmplitude,
            double sampleRate,
            bool isSampleDataComplex,
            bool isComplexToReal,
            Singletons.Symmetries spectrumSymmetry) 
            : base(frequencyTransformer,
            amplitudeSpectrumProvider,
            spectrumIteratorProvider,
            spurAmplitudeCalculator,
            spurProvider,
            largestSpurAmplitudeCalc,
            thdCalc,
            inconstantErrorCalc,
            noiseFloorCalc,
            timeDomainData,
            null,
            fullScaleAmplitude,
            sampleRate,
            isSampleDataComplex,
            isComplexToReal,
            spectrumSymmetry)
        {
            // we clone the performance intensive amplitude spectrum
            var amplitudeSpectrumClone = PerformanceIntensiveAmplitudeSpectrumClone;
            // this is our curator of fundamental tones
            untransformedFundamentalTones = new double[numberOfTones];
            //we are in need of a inner anonymous scope
            {
                // Each pass takes the largest remaining peak and zeroes its cone, so tones come
                // out in falling amplitude order; asking for more tones than exist returns noise
                // peaks.
                for (int i = 0; i < numberOfTones; i++)
                {
                    // identify the index of the max amplitude bin
                    var indexOfMaxValue = SpectralAnalysis.IndexOfMaxValue(amplitudeSpectrumClone, SpectrumIterator);

                    // determine the spur cone bounds for the fundamentals
                    int lowerRadius;
                    int upperRadius;
                    // The cone of each detected tone is silenced so the same tone is not picked
                    // again by its leakage bins.
                    this.CalculateSpurAmplitudeCone(indexOfMaxValue, out lowerRadius, out upperRadius);

                    // silence the spur clone
                    SpectralAnalysis.SilenceBins(amplitudeSpectrumClone, lowerRadius, upperRadius);

                    // identify the frequency of the fundamental
                    var transformedFrequency = BinLocationToFrequency(indexOfMaxValue);
                    // transform the fundamental frequency back to the point of ADC capture
                    var fundamentalFrequnecy = frequencyTransformer.InverseTransform(transformedFrequency);

                    // add the transformed fundamental frequency to our curator of fundamental tones
                    untransformedFundamentalTones[i] = fundamentalFrequnecy;
                }
            }

            // this is the array of fundamentals the detection spur provider expects us to have calculated
            DetectedInputFrequencies = untransformedFundamentalTones;
        }
    }
}
