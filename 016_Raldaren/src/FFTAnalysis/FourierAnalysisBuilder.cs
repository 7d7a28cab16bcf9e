/*
 * Collects analysis settings through chained setter calls, then picks and assembles one concrete
 * analysis object from them. Each setter stores one value on the builder and returns the same
 * builder, so calls can be chained in any order, but a later call overwrites an earlier one that
 * touched the same field. Build reads the stored values and fills every component left null with a
 * default instance whose generic type matches the analysis it is about to create. It then returns
 * one of four analysis types, chosen by whether time-domain data, fundamental tones and DAC
 * factors were given, or throws when none applies.
 */
using System;

namespace FFTAnalysis
{
    /// <summary>
    /// A mutable builder: its state lives in private fields until Build, and Build also writes its
    /// default components back into those fields.
    /// </summary>
    public class FourierAnalysisBuilder
    {

        // Below are all the parameters that a FourierAnalysisBuilder can understand.
        // Values are defaulted in the constructor.

        double sampleRate { get; set; }

        /// <summary>
        /// Returns this builder so calls can chain; the same pattern holds for every setter below.
        /// </summary>
        public FourierAnalysisBuilder SampleRate(double sampleRate)
        {
            this.sampleRate = sampleRate;
            return this;
        }

        bool isSampleDataComplex { get; set; }

        public FourierAnalysisBuilder IsSampleDataComplex(bool isSampleDataComplex)
        {
            this.isSampleDataComplex = isSampleDataComplex;
            return this;
        }

        bool isComplexToReal { get; set; }

        public FourierAnalysisBuilder IsComplexToReal(bool isComplexToReal)
        {
            this.isComplexToReal = isComplexToReal;
            return this;
        }

        private double fullScaleAmplitude { get; set; }

        public FourierAnalysisBuilder FullScaleAmplitude(double fullScaleAmplitude)
        {
            this.fullScaleAmplitude = fullScaleAmplitude;
            return this;
        }

        /// <summary>
        /// Holds either real samples as given, or interleaved real and imaginary pairs built by the
        /// two-array overload.
        /// </summary>
        double[] timeDomainData { get; set; }

        /// <summary>
        /// Stores the caller's array reference, so edits the caller makes before Build are seen;
        /// Build passes a clone, so edits after Build are not.
        /// </summary>
        public FourierAnalysisBuilder TimeDomainData(double[] timeDomainData)
        {
            this.timeDomainData = timeDomainData;
            return this;
        }

        public FourierAnalysisBuilder TimeDomainData(double[] realData, double[] imaginaryData)
        {
            // Throws when either array is null or their lengths differ; two empty arrays pass and
            // yield an empty sample array.
            if (null == realData || null == imaginaryData || realData.Length != imaginaryData.Length)
            {
                throw new Exception("Bad time domain data input!");
            }
            // The result is twice as long as either input, holding one real and one imaginary
            // value per sample.
            timeDomainData = new double[realData.Length + imaginaryData.Length];
            for(int i = 0; i < realData.Length; i++)
            {
                // Interleaves the two inputs, real at even indexes and imaginary at odd ones: real
                // [1, 2] and imaginary [3, 4] give [1, 3, 2, 4].
                timeDomainData[2 * i] = realData[i];
                timeDomainData[2 * i + 1] = imaginaryData[i];
            }
            // Marks the data as complex; a later IsSampleDataComplex(false) call would undo this,
            // so call order matters.
            isSampleDataComplex = true;
            return this;
        }

        double[] amplitudeSpectrum { get; set; }

        public FourierAnalysisBuilder AmplitudeSpectrumData(double[] amplitudeSpectrumData)
        {
            amplitudeSpectrum = amplitudeSpectrumData;
            return this;
        }

        double[] fundamentalTones { get; set; }

        public FourierAnalysisBuilder FundamentalTones(double[] fundamentalTones)
        {
            this.fundamentalTones = fundamentalTones;
            return this;
        }

        public FourierAnalysisBuilder FundamentalTone(double singleFundamental)
        {
            // Wraps the single value in a one-element array and goes through the array setter, as
            // the next overload does too.
            return FundamentalTones(new double[] { singleFundamental });
        }

        public FourierAnalysisBuilder FundamentalTones(double singleFundamental)
        {
            return FundamentalTones(new double[] { singleFundamental });
        }

        /// <summary>
        /// Packs two tones, in the order given, into a two-element array.
        /// </summary>
        public FourierAnalysisBuilder FundamentalTones(double fundamental1, double fundamental2)
        {
            return FundamentalTones(new double[] { fundamental1, fundamental2 });
        }

        /// <summary>
        /// Tone count passed to the detection-based analysis when no fundamentals are given; values
        /// below 2 also let Build choose the single-tone analysis.
        /// </summary>
        int nTones { get; set; }

        public FourierAnalysisBuilder NumberOfTones(int numberOfTones)
        {
            nTones = numberOfTones;
            return this;
        }

        int maxSpurOrder { get; set; }

        public FourierAnalysisBuilder MaxSpurOrder(int maxSpurOrder)
        {
            this.maxSpurOrder = maxSpurOrder;
            return this;
        }

        double spectrumMultiplier { get; set; }

        public FourierAnalysisBuilder SpectrumMultiplier(double spectrumMultiplier)
        {
            this.spectrumMultiplier = spectrumMultiplier;
            return this;
        }

        double postMix { get; set; }

        public FourierAnalysisBuilder PostConversionMixing(double postConversionMixing)
        {
            postMix = postConversionMixing;
            return this;
        }

        bool hasPostMix { get; set; }

        public FourierAnalysisBuilder HasPostConversionMixing(bool hasPostConversionMixing)
        {
            hasPostMix = hasPostConversionMixing;
            return this;
        }

        int dacInterpolationFactor { get; set; }

        public FourierAnalysisBuilder DACInterpolationFactor(int interpolationFactor)
        {
            dacInterpolationFactor = interpolationFactor;
            return this;
        }

        int dacOversamplingRatio { get; set; }

        public FourierAnalysisBuilder DACOutputOverSamplingRatio(int dacOversamplingRatio)
        {
            this.dacOversamplingRatio = dacOversamplingRatio;
            return this;
        }

        double leftBoundFraction { get; set; }

        public FourierAnalysisBuilder SpectrumLeftBoundFraction(double leftBoundFraction)
        {
            this.leftBoundFraction = leftBoundFraction;
            return this;
        }

        double rightBoundFraction { get; set; }

        public FourierAnalysisBuilder SpectrumRightBoundFraction(double rightBoundFraction)
        {
            this.rightBoundFraction = rightBoundFraction;
            return this;
        }

        double spectralLeakageCompensationRadiusAsFraction { get; set; }

        public FourierAnalysisBuilder SpectralLeakageCompensationRadiusAsFraction(double spectralLeakageCompensationRadiusAsFraction)
        {
            // Setting the radius also switches the calculator type, so a later
            // SpurAmplitudeCalculator(type) call overrides this choice; the radius value is kept
            // either way.
            spurAmplitudeCalculatorType = SpurAmplitudeCalculators.SpectralLeakageCompensation;
            this.spectralLeakageCompensationRadiusAsFraction = spectralLeakageCompensationRadiusAsFraction;
            return this;
        }

        Singletons.Symmetries spectrumSymmetry { get; set; }

        public FourierAnalysisBuilder SpectrumSymmetry(Singletons.Symmetries symmetry)
        {
            spectrumSymmetry = symmetry;
            return this;
        }

        IFrequencyTransformer frequencyTransformer { get; set; }

        public FourierAnalysisBuilder FrequencyTransformer(IFrequencyTransformer frequencyTransformer)
        {
            this.frequencyTransformer = frequencyTransformer;
            return this;
        }

        /// <summary>
        /// Typed as dynamic so one field can hold a provider for any wrapper type T; the same holds
        /// for the other dynamic fields below.
        /// </summary>
        dynamic amplitudeSpectrumProvider { get; set; }

        /// <summary>
        /// The generic constraint is checked only here; once stored, the field no longer carries T.
        /// </summary>
        public FourierAnalysisBuilder AmplitudeSpectrumProvider<T>(IAmplitudeSpectrumProvider<T> amplitudeSpectrumProvider)
            where T: IFFTAnalysisWrapper
        {
            this.amplitudeSpectrumProvider = amplitudeSpectrumProvider;
            return this;
        }

        dynamic spectrumIteratorProvider { get; set; }

        public FourierAnalysisBuilder SetSpectrumIteratorProvider<T>(ISpectrumIteratorProvider<T> spectrumIteratorProvider)
            where T : IFFTAnalysisWrapper
        {
            this.spectrumIteratorProvider = spectrumIteratorProvider;
            return this;
        }

        dynamic spurAmplitudeCalculator { get; set; }

        /// <summary>
        /// Used only when no calculator instance was supplied; a calculator passed to the generic
        /// overload wins over this type.
        /// </summary>
        SpurAmplitudeCalculators spurAmplitudeCalculatorType { get; set; }

        public FourierAnalysisBuilder SpurAmplitudeCalculator(SpurAmplitudeCalculators spurAmplitudeCalculatorType)
        {
            this.spurAmplitudeCalculatorType = spurAmplitudeCalculatorType;
            return this;
        }

        public FourierAnalysisBuilder SpurAmplitudeCalculator<T>(ISpurAmplitudeCalc<T> spurAmplitudeCalculator)
            where T: IFFTAnalysisWrapper
        {
            this.spurAmplitudeCalculator = spurAmplitudeCalculator;
            return this;
        }

        dynamic spurProvider { get; set; }

        public FourierAnalysisBuilder SpurProvider<T>(ISpurProvider<T> spurProvider)
            where T: IFFTAnalysisWrapper
        {
            this.spurProvider = spurProvider;
            return this;
        }

        /// <summary>
        /// No setter shown assigns these four calculators; they stay null until Build fills them
        /// with defaults.
        /// </summary>
        dynamic largestSpurCalc { get; set; }

        dynamic thdCalc { get; set; }

        dynamic inconstantErrorCalc { get; set; }

        dynamic noiseFloorCalc { get; set; }






        /// <summary>
        /// Sets the defaults that Build relies on; fields not assigned here keep the language
        /// defaults, so isComplexToReal and hasPostMix start false and the components start null.
        /// </summary>
        public FourierAnalysisBuilder()
        {
            sampleRate = 1.0;
            isSampleDataComplex = false;
            fullScaleAmplitude = 1.0;
            maxSpurOrder = 6;
            spectrumMultiplier = 1.0;
            postMix = 0.0;
            nTones = 1;
            dacInterpolationFactor = 1;
            dacOversamplingRatio = 1;
            // Bounds 0.0 and 1.0 give the default iterator the whole spectrum.
            leftBoundFraction = 0.0;
            rightBoundFraction = 1.0;
            spectralLeakageCompensationRadiusAsFraction = 0.0003;
        }

        public IFFTAnalysisWrapper Build()
        {
            // Frequency the default transformer shifts by: postMix plus a quarter of the sample
            // rate when converting complex to real. With sampleRate 100e6, postMix 0 and
            // complex-to-real set, the shift is 25e6.
            double spectrumShiftFrequency = postMix;

            if (isComplexToReal)
            {
                spectrumShiftFrequency += sampleRate / 4.0;
            }

            // First branch: time-domain data with both DAC factors left at 1. Because defaults are
            // written back into the builder's fields, a later Build call reuses these same
            // component instances.
            if (null != timeDomainData && 1 == dacInterpolationFactor && 1 == dacOversamplingRatio)
            {
                if (null == frequencyTransformer)
                {
                    frequencyTransformer = new MultiplyAndMixFrequencyTransformer(spectrumMultiplier, spectrumShiftFrequency);
                }
                if (null == amplitudeSpectrumProvider)
                {
                    amplitudeSpectrumProvider = new FFTWAmplitudeSpectrumProvider<TypicalNToneAnalysis>();
                }
                if (null == spectrumIteratorProvider)
                {
                    spectrumIteratorProvider = new ContiguousSpectrumIteratorProvider<TypicalNToneAnalysis>(leftBoundFraction, rightBoundFraction);
                }
                if (null == spurProvider)
                {
                    spurProvider = new HarmonicBandProvider<TypicalNToneAnalysis>(maxSpurOrder);
                }
                if(null == largestSpurCalc)
                {
                    largestSpurCalc = new LargestSpurCalc<TypicalNToneAnalysis>();
                }
                if(null == thdCalc)
                {
                    thdCalc = new BasicTHDCalc<TypicalNToneAnalysis>();
                }
                if(null == inconstantErrorCalc)
                {
                    inconstantErrorCalc = new InconstantErrorCalc<TypicalNToneAnalysis>();
                }
                if(null == noiseFloorCalc)
                {
                    noiseFloorCalc = new NonBandNoiseFloorCalc<TypicalNToneAnalysis>();
                }
                // With no fundamentals given, the tones must be found from the data, so the
                // detection or single-tone analysis is used instead of the typical one.
                if (null == fundamentalTones)
                {
                    if (null == spurAmplitudeCalculator)
                    {
                        // When no type was set, the enum's default value selects either its named
                        // case or the default branch, which here is leakage compensation.
                        switch (spurAmplitudeCalculatorType)
                        {
                            case SpurAmplitudeCalculators.BinOnly:
                                spurAmplitudeCalculator = new BinOnlySpurAmplitudeCalc<TypicalNToneAnalysis>();
                                break;
                            case SpurAmplitudeCalculators.SpectralLeakageCompensation:
                                spurAmplitudeCalculator = new SpectralLeakageSpurAmplitudeCalc<TypicalNToneAnalysis>(spectralLeakageCompensationRadiusAsFraction);
                                break;
                            default:
                                spurAmplitudeCalculator = new SpectralLeakageSpurAmplitudeCalc<TypicalNToneAnalysis>(spectralLeakageCompensationRadiusAsFraction);
                                break;
                        }
                    }
                    // Single-tone analysis only when post-conversion mixing is on, fewer than 2
                    // tones are wanted and the total shift is exactly 0. Example:
                    // HasPostConversionMixing(true), postMix 0, not complex-to-real and nTones 1
                    // qualify; with complex-to-real set at a 4e6 sample rate the shift is 1e6, so
                    // the detection analysis is built instead.
                    if(hasPostMix && 2 > nTones && 0 == spectrumShiftFrequency)
                    {
                        // Unlike the detection and typical analyses, this one receives no tone
                        // count and no spectrum symmetry.
                        return new IntelligentSingleToneAnalysis(typeof(IntelligentSingleToneAnalysis), 
                            frequencyTransformer, 
                            amplitudeSpectrumProvider, 
                            spectrumIteratorProvider, 
                            spurAmplitudeCalculator,
                            spurProvider,
                            largestSpurCalc,
                            thdCalc,
                            inconstantErrorCalc,
                            noiseFloorCalc,
                            timeDomainData.Clone() as double[],
                            fullScaleAmplitude,
                            sampleRate,
                            isSampleDataComplex,
                            isComplexToReal);
                    }
                    // Detection analysis: gets nTones and the symmetry, but no fundamentals, since
                    // none were given.
                    return new DetectionNToneAnalysis(typeof(DetectionNToneAnalysis),
                        frequencyTransformer,
                        amplitudeSpectrumProvider,
                        spectrumIteratorProvider,
                        spurAmplitudeCalculator,
                        spurProvider,
                        largestSpurCalc,
                        thdCalc,
                        inconstantErrorCalc,
                        noiseFloorCalc,
                        timeDomainData.Clone() as double[],
                        nTones,
                        fullScaleAmplitude,
                        sampleRate,
                        isSampleDataComplex,
                        isComplexToReal,
                        spectrumSymmetry);
                }
                // Reached only when fundamentals are known; a calculator type left unset falls
                // back here to the bin-only calculator, not to leakage compensation.
                if (null == spurAmplitudeCalculator)
                {
                    switch(spurAmplitudeCalculatorType)
                    {
                        case SpurAmplitudeCalculators.BinOnly:
                            spurAmplitudeCalculator = new BinOnlySpurAmplitudeCalc<TypicalNToneAnalysis>();
                            break;
                        case SpurAmplitudeCalculators.SpectralLeakageCompensation:
                            spurAmplitudeCalculator = new SpectralLeakageSpurAmplitudeCalc<TypicalNToneAnalysis>(spectralLeakageCompensationRadiusAsFraction);
                            break;
                        default:
                            spurAmplitudeCalculator = new BinOnlySpurAmplitudeCalc<TypicalNToneAnalysis>();
                            break;
                    }
                }
                // Both arrays are cloned, so changing the caller's sample or tone arrays after
                // Build leaves this analysis unaffected.
                return new TypicalNToneAnalysis(typeof(TypicalNToneAnalysis),
                    frequencyTransformer,
                    amplitudeSpectrumProvider,
                    spectrumIteratorProvider,
                    spurAmplitudeCalculator,
                    spurProvider,
                    largestSpurCalc,
                    thdCalc,
                    inconstantErrorCalc,
                    noiseFloorCalc,
                    timeDomainData.Clone() as double[],
                    fundamentalTones.Clone() as double[],
                    fullScaleAmplitude,
                    sampleRate,
                    isSampleDataComplex,
                    isComplexToReal,
                    spectrumSymmetry);
            }
            // Second branch: reached when time-domain data exists and at least one DAC factor
            // differs from 1. It requires fundamentals; without them Build falls through to the
            // exception.
            if (null != timeDomainData && null != fundamentalTones)
            {
                if (null == frequencyTransformer)
                {
                    frequencyTransformer = new MultiplyAndMixFrequencyTransformer(spectrumMultiplier, spectrumShiftFrequency);
                }
                if (null == amplitudeSpectrumProvider)
                {
                    // Defaults in this branch are typed for MultipleNyquistNToneAnalysis instead
                    // of TypicalNToneAnalysis; components already created by an earlier Build call
                    // are not replaced.
                    amplitudeSpectrumProvider = new FFTWAmplitudeSpectrumProvider<MultipleNyquistNToneAnalysis>();
                }
                if (null == spectrumIteratorProvider)
                {
                    spectrumIteratorProvider = new ContiguousSpectrumIteratorProvider<MultipleNyquistNToneAnalysis>(leftBoundFraction, rightBoundFraction);
                }
                // As in the no-fundamentals case, an unset calculator type defaults to leakage
                // compensation here.
                if (null == spurAmplitudeCalculator)
                {
                    switch (spurAmplitudeCalculatorType)
                    {
                        case SpurAmplitudeCalculators.BinOnly:
                            spurAmplitudeCalculator = new BinOnlySpurAmplitudeCalc<MultipleNyquistNToneAnalysis>();
                            break;
                        case SpurAmplitudeCalculators.SpectralLeakageCompensation:
                            spurAmplitudeCalculator = new SpectralLeakageSpurAmplitudeCalc<MultipleNyquistNToneAnalysis>(spectralLeakageCompensationRadiusAsFraction);
                            break;
                        default:
                            spurAmplitudeCalculator = new SpectralLeakageSpurAmplitudeCalc<MultipleNyquistNToneAnalysis>(spectralLeakageCompensationRadiusAsFraction);
                            break;
                    }
                }
                if (null == spurProvider)
                {
                    // Unlike the first branch, the default spur provider here is the DAC harmonic
                    // band provider, built with the same maximum spur order.
                    spurProvider = new DACHarmonicBandProvider<MultipleNyquistNToneAnalysis>(maxSpurOrder);
                }
                if (null == largestSpurCalc)
                {
                    largestSpurCalc = new LargestSpurCalc<MultipleNyquistNToneAnalysis>();
                }
                if (null == thdCalc)
                {
                    thdCalc = new BasicTHDCalc<MultipleNyquistNToneAnalysis>();
                }
                if (null == inconstantErrorCalc)
                {
                    inconstantErrorCalc = new InconstantErrorCalc<MultipleNyquistNToneAnalysis>();
                }
                if (null == noiseFloorCalc)
                {
                    noiseFloorCalc = new NonBandNoiseFloorCalc<MultipleNyquistNToneAnalysis>();
                }
                // Only this analysis receives the interpolation factor and oversampling ratio.
                return new DACNToneAnalysis(typeof(DACNToneAnalysis),
                    frequencyTransformer,
                    amplitudeSpectrumProvider,
                    spectrumIteratorProvider,
                    spurAmplitudeCalculator,
                    spurProvider,
                    largestSpurCalc,
                    thdCalc,
                    inconstantErrorCalc,
                    noiseFloorCalc,
                    timeDomainData.Clone() as double[],
                    fundamentalTones.Clone() as double[],
                    fullScaleAmplitude,
                    sampleRate,
                    isSampleDataComplex,
                    isComplexToReal,
                    spectrumSymmetry,
                    dacInterpolationFactor,
                    dacOversamplingRatio);
            }

            // Thrown when no time-domain data was set, or when DAC factors differ from 1 but no
            // fundamentals were given.
            throw new Exception("Unsupported analysis type.");
        }
    }
}
