/*
 * Build turns the settings gathered on the base builder into one ready analysis object. It first
 * works out the post-mix frequency offset and, when time-domain samples are present, runs the
 * windowing routine over them. It then picks a spectrum source and one of three analysis shapes:
 * noise-only when no tones are set, a typical N-tone analysis when the DAC interpolation factor
 * and oversampling ratio are both 1, and a DAC N-tone analysis otherwise. Each collaborator is
 * created only while its member is still null, so anything the caller set is kept. A default made
 * here is stored on the builder and reused by later Build calls.
 */
using System;

namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// Sealed internal subclass whose only job is to supply Build; all the state it reads and fills
    /// in belongs to the base builder.
    /// </summary>
    sealed internal class InnerFourierAnalysisBuilderHelper : FourierAnalysisBuilder
    {

        
        ///<summary>
        ///Constructs a new instance. This constructor means that the constructor of the base class will be called and nothing else.
        ///</summary>
        public InnerFourierAnalysisBuilderHelper()
        {
        }







        /// <summary>
        /// Creates a <see cref="IFFTAnalysisWrapper"/> object using the parameters provided previously to this call.
        /// </summary>
        /// <returns>
        /// An <see cref="IFFTAnalysisWrapper"/> object that is ready to analyze time domain or spectrum data.
        /// Either time domain data or amplitude spectrum data must be provided.
        /// </returns>
        public override IFFTAnalysisWrapper Build()
        {
            // A complex-to-real setup adds a quarter of the sample rate to the caller's post-mix.
            // For example, postMix 50 with sampleRate 1000 gives 50 + 250 = 300.
            var combinedPostMix = this.postMix;
            if (this.isComplexToReal)
            {
                combinedPostMix += (this.sampleRate / 4.0);
            }

            // Windowing only happens for time-domain input; a spectrum given directly is passed on
            // as it is.
            if (timeDomainData != null)
            {
                // The exception text ties this flag to a repeat Build made without new samples.
                // The check runs before the windowing routine touches the buffer.
                if (this.areTimeDomainDataClean == false)
                {
                    throw new Exception("Build method was called a second time without providing new sample data.");
                }
                if (windowingRoutine != null)
                {
                    windowingRoutine.ApplyWindow(timeDomainData, isSampleDataComplex);
                }
            }
            // Spectrum sources in order of precedence: an explicit provider, then a stored
            // amplitude spectrum wrapped as is, then an FFT of the time-domain samples. If none of
            // these is present, Build throws.
            if (amplitudeSpectrumProvider == null)
            {
                if (amplitudeSpectrum != null)
                {
                    amplitudeSpectrumProvider = new TrivialAmplitudeSpectrumProvider(amplitudeSpectrum);
                }
                else
                {
                    if (timeDomainData != null)
                    {
                        // Both branches build the same FFT provider and differ only in the flag
                        // that carries isPhaseInfoProvided.
                        if (isPhaseInfoProvided)
                        {
                            amplitudeSpectrumProvider = new FFTWAmplitudeSpectrumProvider(timeDomainData, true);
                        }
                        else
                        {
                            amplitudeSpectrumProvider = new FFTWAmplitudeSpectrumProvider(timeDomainData, false);
                        }
                    }
                    else
                    {
                        throw new Exception("Neither time domain data nor amplitude spectrum data were provided.");
                    }

                }
            }

            // The default transformer gets the spectrum multiplier and the combined post-mix. When
            // the caller supplied a transformer, combinedPostMix goes unused.
            if (frequencyTransformer == null)
            {
                frequencyTransformer = new MultiplyAndMixFrequencyTransformer(this.spectrumMultiplier, combinedPostMix);
            }

            // The noise-only path needs both conditions: no tone count and no fixed tone list.
            // Setting either one sends the build down the tone path.
            if (this.nTones == 0 && this.fundamentalTones == null)
            {
                if (spectrumIteratorProvider == null)
                {
                    spectrumIteratorProvider = new ContiguousSpectrumIteratorProvider<NoiseOnlyAnalysis>(leftBoundFraction: this.leftBoundFraction, rightBoundFraction: this.rightBoundFraction);
                }

                if (spurAmplitudeCalculator == null)
                {
                    spurAmplitudeCalculator = new SpectralSpreadingSpurAmplitudeCalc<NoiseOnlyAnalysis>(this.spectralSpreadingRadius);
                }

                if (largestSpurCalc == null)
                {
                    largestSpurCalc = new NoiseOnlyLargestSpurCalc<NoiseOnlyAnalysis>();
                }


                if (noiseFloorCalc == null)
                {
                    noiseFloorCalc = new NoiseOnlyCalc<NoiseOnlyAnalysis>();
                }

                // The noise-only analysis receives no spur provider, carrier amplitude calculator,
                // THD, inconstant-error or fundamental-tone components.
                var analysis = new NoiseOnlyAnalysis(
                    frequencyTransformer
                    , amplitudeSpectrumProvider
                    , spectrumIteratorProvider
                    , spurAmplitudeCalculator
                    , largestSpurCalc
                    , noiseFloorCalc
                    , this.fullScaleAmplitude
                    , this.sampleRate
                    , this.isSampleDataComplex
                    , this.isComplexToReal
                    , this.spectrumSymmetry);

                return analysis;
            }
            else
            {
                if (fundamentalTonesProvider == null)
                {
                    // An explicit enum choice wins. The Fixed and MirrorImage cases pass
                    // fundamentalTones even if that list is null.
                    switch (this.fundamentalTonesProviderEnum)
                    {
                        case FundamentalToneProvidersEnum.FixedFundamentalTones:
                            fundamentalTonesProvider = new FixedFundamentalTonesProvider(this.fundamentalTones);
                            break;
                        case FundamentalToneProvidersEnum.MirrorImageFundamentalTones:
                            fundamentalTonesProvider = new MirrorImageFundamentalTonesProvider(this.fundamentalTones);
                            break;
                        case FundamentalToneProvidersEnum.HighestBinFundamentalTones:
                            fundamentalTonesProvider = new HighestBinFundamentalTonesProvider(this.nTones);
                            break;
                        // With no recognised choice, the provider is inferred. A fixed tone list
                        // gives fixed tones; otherwise the highest bins are used. For example,
                        // fundamentalTones null and nTones 2 gives
                        // HighestBinFundamentalTonesProvider(2).
                        default:
                            if (this.fundamentalTones != null)
                            {
                                fundamentalTonesProvider = new FixedFundamentalTonesProvider(this.fundamentalTones);
                            }
                            else
                            {
                                fundamentalTonesProvider = new HighestBinFundamentalTonesProvider(this.nTones);
                            }
                            break;
                    }
                }

                if (carrierWaveAmplitudeCalc == null)
                {
                    // Unspecified and any unlisted value fall back to the sum of component
                    // amplitudes, the same as SumOfComponentAmplitudes.
                    switch (this.carrierWaveAmplitudeCalculatorType)
                    {
                        case CarrierWaveAmplitudeCalculators.GreatestComponentAmplitude:
                            carrierWaveAmplitudeCalc = new GreatestToneCarrierWaveAmplitudeCalc();
                            break;
                        case CarrierWaveAmplitudeCalculators.LeastComponentAmplitude:
                            carrierWaveAmplitudeCalc = new LeastToneCarrierWaveAmplitudeCalc();
                            break;
                        case CarrierWaveAmplitudeCalculators.SumOfComponentAmplitudes:
                            carrierWaveAmplitudeCalc = new NToneCarrierWaveAmplitudeCalc();
                            break;
                        case CarrierWaveAmplitudeCalculators.Unspecified:
                        default:
                            carrierWaveAmplitudeCalc = new NToneCarrierWaveAmplitudeCalc();
                            break;
                    }
                }


                // Both values must be exactly 1 to take the ordinary path. Interpolation 2 with
                // oversampling 1, for example, goes to the DAC branch.
                if ((1 == this.dacInterpolationFactor) && (1 == this.dacOversamplingRatio))
                {
                    if (spectrumIteratorProvider == null)
                    {
                        // Every component made in this branch uses TypicalNToneAnalysis as its
                        // type argument, matching the analysis built below.
                        spectrumIteratorProvider = new ContiguousSpectrumIteratorProvider<TypicalNToneAnalysis>(leftBoundFraction: this.leftBoundFraction, rightBoundFraction: this.rightBoundFraction);
                    }

                    if (spurProvider == null)
                    {
                        // Ordinary harmonic spurs are searched up to maxSpurOrder.
                        spurProvider = new HarmonicSpurProvider<TypicalNToneAnalysis>(this.maxSpurOrder);
                    }

                    if (spurAmplitudeCalculator == null)
                    {
                        spurAmplitudeCalculator = new SpectralSpreadingSpurAmplitudeCalc<TypicalNToneAnalysis>(this.spectralSpreadingRadius);
                    }

                    if (largestSpurCalc == null)
                    {
                        largestSpurCalc = new HasSpursLargestSpurCalc<TypicalNToneAnalysis>();
                    }

                    if (thdCalc == null)
                    {
                        thdCalc = new BasicTHDCalc<TypicalNToneAnalysis>();
                    }

                    if (inconstantErrorCalc == null)
                    {
                        inconstantErrorCalc = new InconstantErrorCalc<TypicalNToneAnalysis>();
                    }

                    if (noiseFloorCalc == null)
                    {
                        // The noise floor here is averaged over bins, unlike the noise-only
                        // calculator used when there are no tones.
                        noiseFloorCalc = new AverageBinNoiseFloorCalc<TypicalNToneAnalysis>();
                    }


                    // The constructor argument order must match TypicalNToneAnalysis; the
                    // frequency transformer, spectrum provider and iterator come first, and the
                    // scalar settings come last.
                    var analysis = new TypicalNToneAnalysis(
                    frequencyTransformer
                    , amplitudeSpectrumProvider
                    , spectrumIteratorProvider
                    , spurAmplitudeCalculator
                    , spurProvider
                    , carrierWaveAmplitudeCalc
                    , fundamentalTonesProvider
                    , largestSpurCalc
                    , thdCalc
                    , inconstantErrorCalc
                    , noiseFloorCalc
                    , this.fullScaleAmplitude
                    , this.sampleRate
                    , this.isSampleDataComplex
                    , this.isComplexToReal
                    , this.spectrumSymmetry);

                    return analysis;
                }
                else
                {
                    // In the DAC branch the default components are typed over
                    // MultipleNyquistNToneAnalysis, while the object built at the end is a
                    // DACNToneAnalysis.
                    if (spectrumIteratorProvider == null)
                    {
                        spectrumIteratorProvider = new ContiguousSpectrumIteratorProvider<MultipleNyquistNToneAnalysis>(leftBoundFraction: this.leftBoundFraction, rightBoundFraction: this.rightBoundFraction);
                    }

                    if (spurAmplitudeCalculator == null)
                    {
                        spurAmplitudeCalculator = new SpectralSpreadingSpurAmplitudeCalc<MultipleNyquistNToneAnalysis>(this.spectralSpreadingRadius);
                    }

                    if (spurProvider == null)
                    {
                        // The DAC branch swaps the plain harmonic spur provider for
                        // DACHarmonicBandProvider, still bounded by maxSpurOrder.
                        spurProvider = new DACHarmonicBandProvider<MultipleNyquistNToneAnalysis>(this.maxSpurOrder);
                    }
                    if (largestSpurCalc == null)
                    {
                        largestSpurCalc = new HasSpursLargestSpurCalc<MultipleNyquistNToneAnalysis>();
                    }

                    if (thdCalc == null)
                    {
                        thdCalc = new BasicTHDCalc<MultipleNyquistNToneAnalysis>();
                    }

                    if (inconstantErrorCalc == null)
                    {
                        inconstantErrorCalc = new InconstantErrorCalc<MultipleNyquistNToneAnalysis>();
                    }

                    if (noiseFloorCalc == null)
                    {
                        noiseFloorCalc = new AverageBinNoiseFloorCalc<MultipleNyquistNToneAnalysis>();
                    }



                    // Same arguments as the typical N-tone case, plus the interpolation factor and
                    // oversampling ratio that chose this branch.
                    var analysis = new DACNToneAnalysis(
                            frequencyTransformer
                            , amplitudeSpectrumProvider
                            , spectrumIteratorProvider
                            , spurAmplitudeCalculator
                            , spurProvider
                            , carrierWaveAmplitudeCalc
                            , fundamentalTonesProvider
                            , largestSpurCalc
                            , thdCalc
                            , inconstantErrorCalc
                            , noiseFloorCalc
                            , this.fullScaleAmplitude
                            , this.sampleRate
                            , this.isSampleDataComplex
                            , this.isComplexToReal
                            , this.spectrumSymmetry
                            , this.dacInterpolationFactor
                            , this.dacOversamplingRatio);


                    // The fields filled in above stay set after return. A later Build, even one
                    // that takes another branch, finds them non-null and reuses them as they are.
                    return analysis;
                }
            }
        }
    }
}
