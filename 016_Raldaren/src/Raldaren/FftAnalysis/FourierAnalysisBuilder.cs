/*
 * Collects the settings for a Fourier analysis through chained setter calls, each storing one
 * value and returning the same builder. Time-domain samples can come from real, integer or split
 * real/imaginary arrays, or be queued into an amplitude-spectrum provider across several calls.
 * Build forces a symmetric-about-Nyquist spectrum for real input, copies every setting into
 * InnerFourierAnalysisBuilderHelper and returns what that helper builds. The
 * areTimeDomainDataClean flag is shared state between the time-domain setters and Build: setting
 * data raises it and a successful Build lowers it. All other settings persist, so one builder can
 * be reused for several builds.
 */
using System;
using System.Linq;

namespace Raldaren.FftAnalysis
{
    public class FourierAnalysisBuilder
    {
        #region Fundamentals

        /// <summary>
        /// Defaults to 1 in the constructor; no range check is made, so zero or negative rates
        /// reach the helper unchanged.
        /// </summary>
        protected double sampleRate { get; set; }
        public FourierAnalysisBuilder SampleRate(double sampleRate)
        {
            this.sampleRate = sampleRate;

            return this;
        }

        /// <summary>
        /// Also switched on by the split real/imaginary TimeDomainData overload; only
        /// IsSampleDataComplex(false) switches it off again, so it stays true across later data
        /// calls and builds.
        /// </summary>
        protected bool isSampleDataComplex { get; set; }
        public FourierAnalysisBuilder IsSampleDataComplex(bool isSampleDataComplex)
        {
            this.isSampleDataComplex = isSampleDataComplex;

            return this;
        }

        protected bool isComplexToReal { get; set; }
        public FourierAnalysisBuilder IsComplexToReal(bool isComplexToReal)
        {
            this.isComplexToReal = isComplexToReal;

            return this;
        }

        protected bool isPhaseInfoProvided { get; set; }
        public FourierAnalysisBuilder IsPhaseInfoProvided(bool isPhaseInfoProvded)
        {
            this.isPhaseInfoProvided = isPhaseInfoProvded;

            return this;
        }

        protected double fullScaleAmplitude { get; set; }
        public FourierAnalysisBuilder FullScaleAmplitude(double fullScaleAmplitude)
        {
            this.fullScaleAmplitude = fullScaleAmplitude;

            return this;
        }

        /// <summary>
        /// Every assignment, even of null, raises areTimeDomainDataClean, and Build lowers it
        /// afterwards, so the flag tells the helper whether data were supplied since the previous
        /// Build.
        /// </summary>
        protected double[] timeDomainData
        {
            get
            {
                return innerTimeDomainData;
            }
            set
            {
                areTimeDomainDataClean = true;
                innerTimeDomainData = value;
            }
        }

        private double[] innerTimeDomainData { get; set; }
        protected bool areTimeDomainDataClean { get; set; }
        public FourierAnalysisBuilder TimeDomainData(double[] timeDomainData)
        {
            this.timeDomainData = timeDomainData;

            return this;
        }
        /// <summary>
        /// Widens each integer sample into a new double array, so later changes to the caller's int
        /// array do not reach the builder.
        /// </summary>
        public FourierAnalysisBuilder TimeDomainData(int[] timeDomainData)
        {
            this.timeDomainData = timeDomainData.Select((x) => (double)x).ToArray();

            return this;
        }
        /// <summary>
        /// Interleaves the two arrays as real, imaginary pairs: real {1, 2} with imaginary {3, 4}
        /// gives {1, 3, 2, 4}. Null or unequal-length inputs throw before any state changes.
        /// </summary>
        public FourierAnalysisBuilder TimeDomainData(double[] realData, double[] imaginaryData)
        {
            if (realData == null || imaginaryData == null)
            {
                throw new Exception("Bad time domain data input!");
            }

            if (realData.Length != imaginaryData.Length)
            {
                throw new Exception("Bad time domain data input!");
            }

            // The length is twice the sample count; assigning the property raises the clean flag,
            // and the loop then fills that same array through the getter.
            timeDomainData = new double[realData.Length + imaginaryData.Length];

            for (int i = 0; i < realData.Length; i++)
            {
                timeDomainData[2 * i] = realData[i];
                timeDomainData[2 * i + 1] = imaginaryData[i];
            }

            // Marks the data as complex so that Build leaves the chosen spectrum symmetry alone.
            isSampleDataComplex = true;

            return this;
        }
        /// <summary>
        /// Creates an averaging provider on the first call, so that later calls add to the same
        /// provider. Because the property is dynamic, the EnqueueTimeDomainData call is bound at
        /// run time, and any provider set through AmplitudeSpectrumProvider must expose a matching
        /// method.
        /// </summary>
        public FourierAnalysisBuilder EnqueueTimeDomainData(double[] timeDomainData)
        {
            if (amplitudeSpectrumProvider == null)
            {
                amplitudeSpectrumProvider = new AveragingAmplitudeSpectrumProvider();
            }

            amplitudeSpectrumProvider.EnqueueTimeDomainData(timeDomainData);

            return this;
        }

        /// <summary>
        /// Same lazy creation as the overload above; maxQueueLength is only passed on, and its
        /// handling lies with the provider.
        /// </summary>
        public FourierAnalysisBuilder EnqueueTimeDomainData(double[] timeDomainData, int maxQueueLength)
        {
            if (amplitudeSpectrumProvider == null)
            {
                amplitudeSpectrumProvider = new AveragingAmplitudeSpectrumProvider();
            }

            amplitudeSpectrumProvider.EnqueueTimeDomainData(timeDomainData, maxQueueLength);

            return this;
        }
        #endregion //end-Fundamentals

        /// <summary>
        /// A precomputed spectrum handed to the helper as it stands, alongside any time-domain
        /// data; this class does not choose between the two.
        /// </summary>
        protected double[] amplitudeSpectrum { get; set; }
        public FourierAnalysisBuilder AmplitudeSpectrumData(double[] amplitudeSpectrumData)
        {
            amplitudeSpectrum = amplitudeSpectrumData;
            return this;
        }

        protected double[] fundamentalTones { get; set; }
        public FourierAnalysisBuilder FundamentalTones(double[] fundamentalTones)
        {
            this.fundamentalTones = fundamentalTones;

            return this;
        }
        /// <summary>
        /// Both single-value overloads wrap the tone in a one-element array and replace any earlier
        /// tone list.
        /// </summary>
        public FourierAnalysisBuilder FundamentalTone(double singleFundamental)
        {
            return FundamentalTones(new double[] { singleFundamental });
        }
        public FourierAnalysisBuilder FundamentalTones(double singleFundamental)
        {
            return FundamentalTones(new double[] { singleFundamental });
        }
        /// <summary>
        /// Replaces the tone list with a two-element array in the given order.
        /// </summary>
        public FourierAnalysisBuilder FundamentalTones(double fundamental1, double fundamental2)
        {
            return FundamentalTones(new double[] { fundamental1, fundamental2 });
        }

        /// <summary>
        /// Defaults to 1 and is stored separately from fundamentalTones; it is not derived from
        /// that array's length.
        /// </summary>
        protected int nTones { get; set; }
        public FourierAnalysisBuilder NumberOfTones(int numberOfTones)
        {
            nTones = numberOfTones;

            return this;
        }

        protected int maxSpurOrder { get; set; }
        public FourierAnalysisBuilder MaxSpurOrder(int maxSpurOrder)
        {
            this.maxSpurOrder = maxSpurOrder;

            return this;
        }

        protected double spectrumMultiplier { get; set; }
        public FourierAnalysisBuilder SpectrumMultiplier(double spectrumMultiplier)
        {
            this.spectrumMultiplier = spectrumMultiplier;

            return this;
        }

        protected double postMix { get; set; }
        /// <summary>
        /// Lets the helper tell an explicitly set mixing value of 0.0 from the constructor's
        /// default of 0.0, which it could not do from postMix alone.
        /// </summary>
        protected bool postMixValueHasBeenInitialized { get; set; }
        public FourierAnalysisBuilder PostConversionMixing(double postConversionMixing)
        {
            postMix = postConversionMixing;

            postMixValueHasBeenInitialized = true;

            return this;
        }

        /// <summary>
        /// Independent of PostConversionMixing: setting a mixing value does not raise this flag,
        /// and raising this flag does not set a value.
        /// </summary>
        protected bool hasPostMix { get; set; }
        public FourierAnalysisBuilder HasPostConversionMixing(bool hasPostConversionMixing)
        {
            hasPostMix = hasPostConversionMixing;

            return this;
        }

        protected int dacInterpolationFactor { get; set; }
        public FourierAnalysisBuilder DACInterpolationFactor(int interpolationFactor)
        {
            dacInterpolationFactor = interpolationFactor;

            return this;
        }

        protected int dacOversamplingRatio { get; set; }
        public FourierAnalysisBuilder DACOutputOverSamplingRatio(int dacOversamplingRatio)
        {
            this.dacOversamplingRatio = dacOversamplingRatio;

            return this;
        }

        /// <summary>
        /// The defaults of 0.0 and 1.0 span the whole spectrum; neither bound is checked against
        /// the other or against the range 0 to 1.
        /// </summary>
        protected double leftBoundFraction { get; set; }
        public FourierAnalysisBuilder SpectrumLeftBoundFraction(double leftBoundFraction)
        {
            this.leftBoundFraction = leftBoundFraction;

            return this;
        }

        protected double rightBoundFraction { get; set; }
        public FourierAnalysisBuilder SpectrumRightBoundFraction(double rightBoundFraction)
        {
            this.rightBoundFraction = rightBoundFraction;

            return this;
        }

        /// <summary>
        /// Unsigned, so a negative radius cannot be expressed; the default of 0 comes from the
        /// constructor.
        /// </summary>
        protected uint spectralSpreadingRadius { get; set; }
        public FourierAnalysisBuilder SpectralSpreadingRadius(uint spectralSpreadingRadius)
        {
            this.spectralSpreadingRadius = spectralSpreadingRadius;

            return this;
        }

        /// <summary>
        /// Build overwrites this whenever isSampleDataComplex is false, so a value set here only
        /// takes effect for complex sample data.
        /// </summary>
        protected Symmetries spectrumSymmetry { get; set; }
        public FourierAnalysisBuilder SpectrumSymmetry(Symmetries symmetry)
        {
            spectrumSymmetry = symmetry;

            return this;
        }

        protected IFrequencyTransformer frequencyTransformer { get; set; }
        public FourierAnalysisBuilder FrequencyTransformer(IFrequencyTransformer frequencyTransformer)
        {
            this.frequencyTransformer = frequencyTransformer;

            return this;
        }

        /// <summary>
        /// Typed dynamic so that EnqueueTimeDomainData can be called on whatever provider is held,
        /// including one set through the interface-typed setter below.
        /// </summary>
        protected dynamic amplitudeSpectrumProvider { get; set; }
        public FourierAnalysisBuilder AmplitudeSpectrumProvider(IAmplitudeSpectrumProvider amplitudeSpectrumProvider)
        {
            this.amplitudeSpectrumProvider = amplitudeSpectrumProvider;

            return this;
        }

        /// <summary>
        /// The generic setters check T against their constraint at compile time only; each value is
        /// stored as object, so T is not kept in the builder's state.
        /// </summary>
        protected object spectrumIteratorProvider { get; set; }
        public FourierAnalysisBuilder SetSpectrumIteratorProvider<T>(ISpectrumIteratorProvider<T> spectrumIteratorProvider)
            where T : IFFTAnalysisWrapper
        {
            this.spectrumIteratorProvider = spectrumIteratorProvider;

            return this;
        }

        protected object spurAmplitudeCalculator { get; set; }
        public FourierAnalysisBuilder SpurAmplitudeCalculator<T>(ISpurAmplitudeCalc<T> spurAmplitudeCalculator)
            where T : IFFTAnalysisWrapper
        {
            this.spurAmplitudeCalculator = spurAmplitudeCalculator;

            return this;
        }

        /// <summary>
        /// Two ways to choose a carrier-wave calculator, an instance or an enum value; setting one
        /// does not clear the other, and Build passes both on.
        /// </summary>
        protected object carrierWaveAmplitudeCalc { get; set; }
        public FourierAnalysisBuilder CarrierWaveAmplitudeCalculator<T>(IPerformanceSpecCalc<T> carrierWaveAmplitudeCalculator)
            where T : IHasKnownCarrierWave
        {
            this.carrierWaveAmplitudeCalc = carrierWaveAmplitudeCalculator;

            return this;
        }

        protected CarrierWaveAmplitudeCalculators carrierWaveAmplitudeCalculatorType { get; set; }
        public FourierAnalysisBuilder CarrierWaveAmplitudeCalculator(CarrierWaveAmplitudeCalculators carrierWaveAmplitudeCalculatorType)
        {
            this.carrierWaveAmplitudeCalculatorType = carrierWaveAmplitudeCalculatorType;

            return this;
        }

        /// <summary>
        /// As with the carrier-wave calculator, an instance and an enum value are kept side by side
        /// and both are forwarded; the enum defaults to Unspecified.
        /// </summary>
        protected object fundamentalTonesProvider { get; set; }
        public FourierAnalysisBuilder FundamentalTonesProvider(IFundamentalTonesProvider fundamentalTonesProvider)
        {
            this.fundamentalTonesProvider = fundamentalTonesProvider;

            return this;
        }

        protected FundamentalToneProvidersEnum fundamentalTonesProviderEnum { get; set; }
        public FourierAnalysisBuilder FundamentalTonesProvider(FundamentalToneProvidersEnum fundamentalTonesProviderEnum)
        {
            this.fundamentalTonesProviderEnum = fundamentalTonesProviderEnum;

            return this;
        }

        protected object spurProvider { get; set; }
        public FourierAnalysisBuilder SpurProvider<T>(ISpurProvider<T> spurProvider) where T : IFFTAnalysisWrapper
        {
            this.spurProvider = spurProvider;

            return this;
        }

        protected IWindowingRoutine windowingRoutine { get; set; }
        public FourierAnalysisBuilder WindowingRoutine(IWindowingRoutine windowingRoutine)
        {
            this.windowingRoutine = windowingRoutine;

            return this;
        }

        /// <summary>
        /// These four have no setter in this class; being protected, only a derived builder can
        /// assign them before Build passes them on.
        /// </summary>
        protected object largestSpurCalc { get; set; }
        protected object thdCalc { get; set; }
        protected object inconstantErrorCalc { get; set; }
        protected object noiseFloorCalc { get; set; }

        /// <summary>
        /// 2 * 3 sets maxSpurOrder to 6. Fields not listed keep their type defaults, such as null
        /// references, false flags and the default value of carrierWaveAmplitudeCalculatorType.
        /// </summary>
        public FourierAnalysisBuilder()
        {
            sampleRate = 1;
            isSampleDataComplex = false;
            fullScaleAmplitude = 1.0;
            maxSpurOrder = 2 * 3;
            spectrumMultiplier = 1.0;
            postMix = 0.0;
            nTones = 1;
            dacInterpolationFactor = 1;
            dacOversamplingRatio = 1;
            leftBoundFraction = 0.0;
            rightBoundFraction = 1.0;
            spectralSpreadingRadius = 0;
            postMixValueHasBeenInitialized = false;

            fundamentalTonesProviderEnum = FundamentalToneProvidersEnum.Unspecified;
        }

        /// <summary>
        /// Virtual so a derived builder can replace the whole build step. The symmetry override
        /// below changes the builder's own state, so it also holds for later builds.
        /// </summary>
        public virtual IFFTAnalysisWrapper Build()
        {
            // The spectrum of real-valued samples is symmetric about the Nyquist frequency, so any
            // symmetry chosen through SpectrumSymmetry is replaced for real input.
            if (!isSampleDataComplex)
            {
                spectrumSymmetry = Symmetries.SymmetricAboutNyquist;
            }

            // Copies every setting field by field into the helper; a setting added to this builder
            // must also be added here, or Build will never pass it on.
            var wrapper = new InnerFourierAnalysisBuilderHelper
            {
                amplitudeSpectrum = amplitudeSpectrum, 
                amplitudeSpectrumProvider = amplitudeSpectrumProvider, 
                
                areTimeDomainDataClean = areTimeDomainDataClean, 
                
                carrierWaveAmplitudeCalc = carrierWaveAmplitudeCalc, 
                carrierWaveAmplitudeCalculatorType = carrierWaveAmplitudeCalculatorType,
                
                dacInterpolationFactor = dacInterpolationFactor, 
                
                dacOversamplingRatio = dacOversamplingRatio, 
                
                frequencyTransformer = frequencyTransformer, 
                
                fullScaleAmplitude = fullScaleAmplitude, 
                
                fundamentalTones = fundamentalTones, 
                fundamentalTonesProvider = fundamentalTonesProvider, 
                fundamentalTonesProviderEnum = fundamentalTonesProviderEnum,
                
                hasPostMix = hasPostMix, 
                
                inconstantErrorCalc = inconstantErrorCalc, 
                
                isComplexToReal = isComplexToReal, 
                isPhaseInfoProvided = isPhaseInfoProvided, 
                isSampleDataComplex = isSampleDataComplex, 
                
                largestSpurCalc = largestSpurCalc, 
                
                leftBoundFraction = leftBoundFraction, 
                
                maxSpurOrder = maxSpurOrder, 
                
                noiseFloorCalc = noiseFloorCalc, 
                
                nTones = nTones, 
                
                postMix = postMix, 
                postMixValueHasBeenInitialized = postMixValueHasBeenInitialized, 
                
                rightBoundFraction = rightBoundFraction, 
                
                sampleRate = sampleRate, 
                
                spectralSpreadingRadius = spectralSpreadingRadius, 
                
                spectrumIteratorProvider = spectrumIteratorProvider,
                spectrumMultiplier = spectrumMultiplier,
                
                spectrumSymmetry = spectrumSymmetry, 
                
                spurAmplitudeCalculator = spurAmplitudeCalculator, 
                
                spurProvider = spurProvider, 
                
                thdCalc = thdCalc,
                
                timeDomainData = timeDomainData, 
                
                windowingRoutine = windowingRoutine
            };

            // If the helper's Build throws, the next line is skipped and the clean flag stays
            // raised for the next attempt.
            IFFTAnalysisWrapper result = wrapper.Build();

            // A second Build without new time-domain data hands the helper the same timeDomainData
            // with the flag false.
            areTimeDomainDataClean = false;

            return result;
        }
    }
}
