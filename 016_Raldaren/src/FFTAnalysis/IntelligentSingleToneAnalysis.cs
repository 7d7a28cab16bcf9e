using FFTAnalysis.Interfaces;

namespace FFTAnalysis
{
    /// <summary>
    /// this is an analysis that attempts to detect inputs with a mixer frequency.
    /// It attempts to do this through techniques like looking at the side bands with a different adjacency
    ///	than one would normally measure in a FFT analysis. This type of analysis was used in gain linearity testing.
    /// </summary>
    public class IntelligentSingleToneAnalysis : TypicalNToneAnalysis
    {
        /// <summary>
        /// this is an analysis that attempts to detect inputs with a mixer frequency.
        /// It attempts to do this through techniques like looking at the side bands with a different adjacency
        ///	than one would normally measure in a FFT analysis. This type of analysis was used in gain linearity testing.
        /// </summary>
        public IntelligentSingleToneAnalysis(IFrequencyTransformer frequencyTransformer,
            IAmplitudeSpectrumProvider<TypicalNToneAnalysis> amplitudeSpectrumProvider,
            ISpectrumIteratorProvider<TypicalNToneAnalysis> spectrumIteratorProvider,
            ISpurAmplitudeCalc<TypicalNToneAnalysis> spurAmplitudeCalculator,
            ISpurProvider<TypicalNToneAnalysis> spurProvider,
            ILargestSpurCalc<TypicalNToneAnalysis> largestSpurAmplitudeCalc,
            IPerformanceSpecCalc<TypicalNToneAnalysis> thdCalc,
            IPerformanceSpecCalc<TypicalNToneAnalysis> inconstantErrorCalc,
            INoiseFloorCalc<TypicalNToneAnalysis> noiseFloorCalc,
            double[] timeDomainData,
            double fullScaleAmplitude,
            double sampleRate,
            bool isSampleDataComplex,
            bool isComplexToReal)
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
            Singletons.Symmetries.SymmetricAboutNyquist)
        {
            // we will have to do some heavy lifting before filling these values in.
            // we will have to perform some gymnastics to figure out this mixer frequency.
            // we're going to use up to 4 spurs and consider two configurations of the FFT analysis ordered triples of spurs.
            //  - {-1, 0, 2}
            //  - { 0, 2, 3}
            // we're looking for a pattern in the data where these special ordered triples show up diagonally inside of
            //  a bigger triangle of peaks or are adjacent.
            // we consider spur[1] and spur[2] on every iteration until we find our way to the diagonal, or fail to find
            //  our way to the diagonal before running out of data.
            // Look for the mixer frequency iteratively by searching around the FFT for spurs in the described patterns until you find one.

            // we clone the performance intensive amplitude spectrum because we are going to rip it to shreds describing
            // an abstract diagram in this constructor.
            var amplitudeSpectrumClone = PerformanceIntensiveAmplitudeSpectrumClone;

            // we're also going to need variables to describe spur index and spur cone for 4 spur cones
            int lowerRadius, upperRadius;
            // Indexes and silenced amplitudes of the four largest peaks, largest first.
            int[] spurs = new int[4];
            double[] spurAmplitudes = new double[4];

            //fill in the variables up prior to use.
            for (int spurPeekIter = 0; spurPeekIter < 4; spurPeekIter++)
            {
                // spur should be equal to the index of the max value of the amplitude spectrum clone
                spurs[spurPeekIter] = SpectralAnalysis.IndexOfMaxValue(amplitudeSpectrumClone, SpectrumIterator);

                // calculate spur cone so we can silence bins at the spur (kind of where you'd expect to find peaks we don't
                // care about for this calculation)
                CalculateSpurAmplitudeCone(spurs[spurPeekIter], out lowerRadius, out upperRadius);

                //silence the bins from the cross section of bins we aren't interested in and the bins we are actually interested in.
                spurAmplitudes[spurPeekIter] = SpectralAnalysis.SilenceBins(amplitudeSpectrumClone, lowerRadius, upperRadius);
            }

            // lets evaluate which ordered triple to search with:
            // if the second or third peak is not negligible compared to the first one we use {-1, 0, 2},
            // otherwise we use {0, 2, 3}.
            var spursConcideredByTriple = 0.0001 < spurAmplitudes[1] / spurAmplitudes[0] || 0.0001 < spurAmplitudes[2] / spurAmplitudes[0] ? new int[] { -1, 0, 2 } : new int[] { 0, 2, 3 };

            // this is the tag along variable which contains the number of peaks found in the order prescribed by the diagonal line in our abstract diagram
            // we need 3 peaks in order
            int numberOfPeakMatches = -1;
            //this flag determines whether the diagonal feature in the abstract representation of this spectrum is present
            bool spur1WasFoundOnDiagonal = false;
            //this flag determines whether the diagonal feature in the abstract representation of this spectrum is present
            bool spur2WasFoundOnDiagonal = false;
            //this index determines how far out the diagonal feature in the abstract representation of this spectrum is present
            int diagonalIndex = 0;
            // Only entries 1 and 2 are written; they are not read again in this constructor.
            int[] calculatedSpurs = new int[4];
            // while we haven't hit our 3 peaks, AND we still have room left in the data, keep looking, otherwise, stop
            while (!(spur1WasFoundOnDiagonal && spur2WasFoundOnDiagonal) && numberOfPeakMatches < 3)
            {
                // we're looking for another set of 3 peaks now
                numberOfPeakMatches++;
                // The search restarts from the top peak on every pass.
                diagonalIndex = 0;
                // reset this flag before every run
                spur1WasFoundOnDiagonal = false;
                // reset this flag before every run
                spur2WasFoundOnDiagonal = false;
                // as long as there's room in the arrays and we still haven't found our three peaks
                while (!(spur1WasFoundOnDiagonal && spur2WasFoundOnDiagonal) && diagonalIndex < amplitudeSpectrumClone.Length)
                {
                    // reset these flags on the list revolution evaluated (the first spur is what defines the list revolution
                    spur1WasFoundOnDiagonal = false;
                    // Both flags are reset each step, so a match only counts when spur 1 and spur
                    // 2 line up at the same diagonalIndex.
                    spur2WasFoundOnDiagonal = false;
                    // to determine spurs for the next peaks for some particular spur indexes we advance by 
                    // the difference between the first spur (the rarest one to find) 
                    // and diagonalIndex it starts out at zero,
                    // and it makes the search extend to the lower end a little more if we haven't found a match
                    // in the search across the zero position.
                    var spur0Variance = spurs[0] - (++diagonalIndex);

                    // we're just going to iterate across the spursConcideredByTriple list 
                    // that was determined above to determine which scaled-by-the period-of-the-data increments of spur0Variance index into
                    // the first element of the ordered triplet to find the spur indexes for elements 1 (second element) and
                    // 2 (third element) of the spur list
                    for (int spurConsideredByTripleIter = 0; spurConsideredByTripleIter < spursConcideredByTriple.Length; ++spurConsideredByTripleIter)
                    {
                        // if we haven't come up with a value for spur1 yet
                        if (!spur1WasFoundOnDiagonal)
                        {
                            // take the first middle value to get scaled and safe-indexed by 
                            // the period-of-the-data to give you the second element in the spur list
                            calculatedSpurs[1] = spursConcideredByTriple[spurConsideredByTripleIter];
                        }
                        // if we haven't come up with a value for spur2 yet
                        if (!spur2WasFoundOnDiagonal)
                        {
                            // take the second middle value to get scaled and safe-indexed by 
                            // the period-of-the-data to give you the third element in the spur list
                            calculatedSpurs[2] = spursConcideredByTriple[spurConsideredByTripleIter];
                        }
                        // check here to see if we're close to having found the diagonal line of the abstract representation
                        // in the pointcloud of our amplitude spectrum.
                        if (SpectralAnalysis.IsClose(spurs[1], spursConcideredByTriple[spurConsideredByTripleIter] * spur0Variance + diagonalIndex, 1, amplitudeSpectrumClone.Length))
                        {
                            // Spur 1 is always matched with a tolerance of one bin, wrapped by the
                            // spectrum length.
                            spur1WasFoundOnDiagonal = true;
                        }
                        // Spur 2 uses numberOfPeakMatches as its tolerance, 0 on the first pass
                        // and up to 3 on the last.
                        if (SpectralAnalysis.IsClose(spurs[2], spursConcideredByTriple[spurConsideredByTripleIter] * spur0Variance + diagonalIndex, numberOfPeakMatches, amplitudeSpectrumClone.Length))
                        {
                            spur2WasFoundOnDiagonal = true;
                        }
                    }
                }
            }

            // once you reach your diagonal length, your index at max amplitude will be the diagonalIndex
            var transformedFrequency = BinLocationToFrequency(diagonalIndex);
            // fold the frequency up into the first Nyquist zone if it is below it
            while (transformedFrequency < -SampleRate / 2.0)
            {
                // Folds into -SampleRate/2 to SampleRate/2, e.g. at 100 Hz sampling, -70 becomes
                // 30 and 80 becomes -20.
                transformedFrequency += SampleRate;
            }
            // unless you've gone beyond the size of our threshold, and then you'll need to go back down by a degree in each revolution.
            while (transformedFrequency > SampleRate / 2.0)
            {
                transformedFrequency -= SampleRate;
            }
            //this transformed frequency is what's leftover after subtracting the mixer frequency (the thing this constructor is supposed to detect)
            DetectedPostConversionMixing = transformedFrequency;

            // the frequency tone is the spur index of the diagonal line minus the spur index of the abstract 
            // representation of the entire pointcloud of the amplitude spectrum of our data.
            transformedFrequency = BinLocationToFrequency(spurs[0] - diagonalIndex);
            // fold the frequency up into the first Nyquist zone if it is below it
            while (transformedFrequency < -SampleRate / 2.0)
            {
                // Same folding for the input tone, taken at spurs[0] minus diagonalIndex.
                transformedFrequency += SampleRate;
            }
            // unless you've gone beyond the size of our threshold, and then you'll need to go back down by a degree in each revolution.
            while (transformedFrequency > SampleRate / 2.0)
            {
                transformedFrequency -= SampleRate;
            }

            DetectedInputFrequency = transformedFrequency;
            untransformedFundamentalTones = new double[] { DetectedInputFrequency };
            // Set after detection so later frequency mapping adds the detected mixing offset with
            // unit gain.
            this.FrequencyTransformer = new MultiplyAndMixFrequencyTransformer(1.0, DetectedPostConversionMixing);
        }

        public double DetectedInputFrequency { get; }
        public double DetectedPostConversionMixing { get; }
    }
}
