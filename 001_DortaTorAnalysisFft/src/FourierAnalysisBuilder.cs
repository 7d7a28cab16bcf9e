/*
 * Collects FFT analysis settings through chained setter calls, each storing one value and
 * returning the builder, and turns them into an IFFTAnalysisWrapper when Build is called. Build
 * forces a Nyquist-symmetric spectrum for real sample data, copies the settings into a fresh
 * InnerFourierAnalysisBuilderHelper and lets that helper choose the amplitude spectrum source, the
 * frequency transformer, the tone provider, the carrier calculator and the default calculators.
 * The helper then returns a noise-only, typical N-tone or DAC N-tone analysis. The flag
 * areTimeDomainDataClean and the two ownership flags decide whether sample data may be reused
 * across builds and whether the spectrum provider is asked to preserve data.
 */
using System;
using System.Linq;
namespace DortaTor.Analysis.Fft
{

    /// <summary>
    /// Settings live in protected properties so the derived helper can read and replace them. Every
    /// setter returns this, so calls can be chained in any order before Build.
    /// </summary>
    public class FourierAnalysisBuilder
    {
        /// <summary>
        /// Defaults to 1.0 in the constructor. When IsComplexToReal is set, the helper adds a
        /// quarter of this rate to the mix value used by the default frequency transformer.
        /// </summary>
        protected double sampleRate { get; set; }
        public FourierAnalysisBuilder SampleRate(double sampleRate)
        {
            this.sampleRate = sampleRate;
            return this;
        }
        /// <summary>
        /// Set to true by the two-array TimeDomainData overload. When it is false at Build time,
        /// Build overwrites any SpectrumSymmetry choice with SymmetricAboutNyquist.
        /// </summary>
        protected bool isSampleDataComplex { get; set; }
        public FourierAnalysisBuilder IsSampleDataComplex(bool isSampleDataComplex)
        {
            this.isSampleDataComplex = isSampleDataComplex;
            return this;
        }
        /// <summary>
        /// Besides the fs/4 mix it adds in the helper, this flag is passed unchanged to each of the
        /// three analysis types.
        /// </summary>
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
        /// <summary>
        /// Defaults to 1.0 and reaches every analysis type unchanged.
        /// </summary>
        protected double fullScaleAmplitude { get; set; }
        public FourierAnalysisBuilder FullScaleAmplitude(double fullScaleAmplitude)
        {
            this.fullScaleAmplitude = fullScaleAmplitude;
            return this;
        }
        /// <summary>
        /// Every assignment through this setter marks the data clean again, which is how supplying
        /// new samples re-enables Build after a build that left the data unclean.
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
        /// <summary>
        /// Starts true and is cleared when a caller's array or an enqueued array is held by
        /// reference. Together with amplitudeSpectrumIsOwned it feeds the PreserveData value the
        /// helper sets on the spectrum provider.
        /// </summary>
        protected bool timeDomainDataIsOwned { get; set; } = true; // do we own the time domain data and can operate on it in-place?
        protected bool preserveData { get; set; } = true; // Copy the time domain data rather than who knows what data sample references might be stored

        /// <summary>
        /// Defaults to false, but any assignment to timeDomainData sets it true. Build clears it
        /// after a build that did not preserve data, so the next Build without fresh samples throws
        /// in the helper.
        /// </summary>
        protected bool areTimeDomainDataClean { get; set; } //windowing and FFTW will corrupt the time domain data.
        /// <summary>
        /// Specify that the time domain data will be preserved or not.
        /// </summary>
        /// <param name="preserveData">If the time domain data will be copied prior to transforming it to 
        /// an amplitude spectrum, use <c>true</c>. Otherwise, use <c>false</c> to increase performance.</param>
        /// <returns><c>this</c>.</returns>
        public FourierAnalysisBuilder PreserveData(bool preserveData)
        {
            // When false, Build marks non-null time-domain data unclean after the first build, so
            // a second Build needs new samples. When true, repeated builds on the same data are
            // allowed.
            this.preserveData = preserveData;
            return this;
        }
        /// <summary>
        /// Handed to the FFTW amplitude spectrum provider the helper creates, and assigned to any
        /// averaging provider on each build.
        /// </summary>
        protected IBufferProvider<double> bufferProvider { get; set; }
        public FourierAnalysisBuilder BufferProvider(IBufferProvider<double> bufferProvider)
        {
            this.bufferProvider = bufferProvider;
            return this;
        }
        /// <summary>
        /// Optionally includes time domain data to be analyzed or time domain data to average.
        /// </summary>
        /// <param name="timeDomainData">An array of data in the time domain to be analyzed or to be used for the averaging operation.</param>
        /// <returns></returns>
        public FourierAnalysisBuilder TimeDomainData(double[] timeDomainData)
        {

            // The array is held by reference rather than copied, so the data is marked as not
            // owned; the property setter also marks it clean.
            this.timeDomainData = timeDomainData;
            timeDomainDataIsOwned = false;
            return this;
        }
        /// <summary>
        /// Optionally includes time domain data to be analyzed or time domain data to average.
        /// </summary>
        /// <param name="timeDomainData">An array of data in the time domain to be analyzed or to be used for the averaging operation.</param>
        /// <returns></returns>
        public FourierAnalysisBuilder TimeDomainData(int[] timeDomainData)
        {
            // Converts each integer into a new double array held only by this builder, so
            // timeDomainDataIsOwned is left as it was.
            this.timeDomainData = ((timeDomainData)).Select(x => (double)x).ToArray();
            return this;
        }
        /// <summary>
        /// Specify the time-domain data to be analyzed. 
        /// Note: an FFTW complex data format will be created from the
        /// arguments. <realData1,imaginaryData1,realData2,imaginaryData2, ... >
        /// </summary>
        /// <param name="realData"></param>
        /// <param name="imaginaryData"></param>
        /// <returns></returns>
        public FourierAnalysisBuilder TimeDomainData(double[] realData, double[] imaginaryData)
        {
            // Both arrays must be non-null and of equal length. The null test comes first, so the
            // length comparison never dereferences null.
            if (!(realData != null && imaginaryData != null) || !(realData.Length == imaginaryData.Length))
                throw new ArgumentException("Bad time domain data input!");
            // Interleaves the pairs: real {1, 2} with imaginary {3, 4} becomes {1, 3, 2, 4}, twice
            // the input length.
            timeDomainData = new double[realData.Length + imaginaryData.Length];
            for (int i = 0; i < realData.Length; i++)
            {
                timeDomainData[2 * i] = realData[i];
                timeDomainData[2 * i + 1] = imaginaryData[i];
            }
            // Interleaved data is complex, so this also keeps Build from forcing the
            // Nyquist-symmetric spectrum.
            this.isSampleDataComplex = true;
            return this;
        }
        /// <summary>
        /// When the amplitude spectrum will be used in later sweeps, the enqueued amplitude spectra get averaged together.
        /// </summary>
        /// <param name="timeDomainData"></param>
        /// <returns></returns>
        public FourierAnalysisBuilder EnqueueTimeDomainData(double[] timeDomainData)
        {

            // The current provider is reused only if it already averages; any other provider set
            // earlier is replaced. Because the provider lives on this builder rather than on the
            // helper, the queue persists across Build calls.
            var averagingAmplitudeSpectrumProvider = amplitudeSpectrumProvider as AveragingAmplitudeSpectrumProvider;
            if (averagingAmplitudeSpectrumProvider == null)
            {
                averagingAmplitudeSpectrumProvider = new AveragingAmplitudeSpectrumProvider();
                amplitudeSpectrumProvider = averagingAmplitudeSpectrumProvider;
            }
            averagingAmplitudeSpectrumProvider.EnqueueTimeDomainData(timeDomainData);
            // Enqueued arrays are handed to the averaging provider, not copied here, so the data
            // is marked as not owned.
            timeDomainDataIsOwned = false;
            return this;
        }
        public FourierAnalysisBuilder EnqueueTimeDomainData(double[] timeDomainData, int maxQueueLength)
        {
            int queueSize;
            // The resulting queue size is discarded.
            return this.EnqueueTimeDomainData(timeDomainData, maxQueueLength, out queueSize);
        }
        public FourierAnalysisBuilder EnqueueTimeDomainData(double[] timeDomainData, int maxQueueLength, out int queueSize)
        {

            var averagingAmplitudeSpectrumProvider = amplitudeSpectrumProvider as AveragingAmplitudeSpectrumProvider;
            if (averagingAmplitudeSpectrumProvider == null)
            {
                averagingAmplitudeSpectrumProvider = new AveragingAmplitudeSpectrumProvider();
                amplitudeSpectrumProvider = averagingAmplitudeSpectrumProvider;
            }
            // The queue limit is applied by the averaging provider; the count read back below is
            // whatever it reports after this enqueue.
            averagingAmplitudeSpectrumProvider.EnqueueTimeDomainData(timeDomainData, maxQueueLength);
            timeDomainDataIsOwned = false;
            queueSize = averagingAmplitudeSpectrumProvider.EnqueuedCount;
            return this;
        }
        /// <summary>
        /// When set and no amplitude spectrum provider is given, the helper wraps this array in a
        /// TrivialAmplitudeSpectrumProvider instead of running an FFT. It takes precedence over
        /// time-domain data.
        /// </summary>
        protected double[] amplitudeSpectrum { get; set; }
        protected bool amplitudeSpectrumIsOwned { get; set; } = true; // have we exposed the spectrum or spur amplitude data before outside this class?
        public FourierAnalysisBuilder AmplitudeSpectrumData(double[] amplitudeSpectrumData)
        {
            // Stored by reference, so the spectrum is marked as not owned, which can turn on
            // preservation in the helper.
            this.amplitudeSpectrum = amplitudeSpectrumData;
            amplitudeSpectrumIsOwned = false;
            return this;
        }
        /// <summary>
        /// The fundamental tones.
        /// 
        /// If there is only one tone, pass in an array with one element.
        /// </summary>
        protected double[] fundamentalTones { get; set; }
        /// <summary>
        /// Explicit tones are used by the fixed and mirror-image tone providers, and by the default
        /// case when non-null. Supplying tones also blocks the noise-only path even when
        /// NumberOfTones is zero.
        /// </summary>
        public FourierAnalysisBuilder FundamentalTones(double[] fundamentalTones)
        {
            this.fundamentalTones = fundamentalTones;
            return this;
        }
        /// <summary>
        /// Wraps the single tone in a one-element array; FundamentalTones(double) below does the
        /// same.
        /// </summary>
        public FourierAnalysisBuilder FundamentalTone(double singleFundamental)
        {
            return this.FundamentalTones(new double[] { singleFundamental });
        }
        public FourierAnalysisBuilder FundamentalTones(double singleFundamental)
        {
            return this.FundamentalTones(new double[] { singleFundamental });
        }
        public FourierAnalysisBuilder FundamentalTones(double fundamental1, double fundamental2)
        {
            return this.FundamentalTones(new double[] { fundamental1, fundamental2 });
        }
        /// <summary>
        /// The number of fundamental tones in this signal. If zero, the number of tones to be used in CG scaling will be determined
        /// automatically.
        /// </summary>
        protected int nTones { get; set; } = 1;
        /// <summary>
        /// Zero together with no fundamental tones makes the helper build a noise-only analysis.
        /// Otherwise the count is given to the highest-bin tone provider when that provider is
        /// chosen.
        /// </summary>
        public FourierAnalysisBuilder NumberOfTones(int numberOfTones)
        {
            this.nTones = numberOfTones;
            return this;
        }
        protected int maxSpurOrder { get; set; } = 6; // seems to be a matter of taste
        /// <summary>
        /// Passed to the harmonic spur provider on the typical path or to the DAC harmonic band
        /// provider on the DAC path; the default is 6.
        /// </summary>
        public FourierAnalysisBuilder MaxSpurOrder(int maxSpurOrder)
        {
            this.maxSpurOrder = maxSpurOrder;
            return this;
        }
        protected double spectrumMultiplier { get; set; } = 1.0;
        public FourierAnalysisBuilder SpectrumMultiplier(double spectrumMultiplier)
        {
            // Used only by the default frequency transformer, which the helper creates when none
            // was supplied.
            this.spectrumMultiplier = spectrumMultiplier;
            return this;
        }
        protected double postMix { get; set; } = 0; // extra mixing after analog mixing (sample clk/4 tweaks)
        protected bool postMixValueHasBeenInitialized { get; set; } = false;
        /// <summary>
        /// Records that a mix value was supplied. The helper copies this flag, but only postMix
        /// itself enters the mix total.
        /// </summary>
        public FourierAnalysisBuilder PostConversionMixing(double postConversionMixing)
        {
            this.postMix = postConversionMixing;
            this.postMixValueHasBeenInitialized = true;
            return this;
        }
        protected bool hasPostMix { get; set; }
        public FourierAnalysisBuilder HasPostConversionMixing(bool hasPostConversionMixing)
        {
            this.hasPostMix = hasPostConversionMixing;
            return this;
        }
        /// <summary>
        /// Any value other than 1 here or in the oversampling ratio makes the helper build a DAC
        /// N-tone analysis instead of a typical one, and both values are handed to that analysis.
        /// </summary>
        protected int dacInterpolationFactor { get; set; } = 1;
        public FourierAnalysisBuilder DACInterpolationFactor(int interpolationFactor)
        {
            this.dacInterpolationFactor = interpolationFactor;
            return this;
        }
        protected int dacOversamplingRatio { get; set; } = 1; // relative to data converter source (i.e. pretend it's the real sample rate)
        public FourierAnalysisBuilder DACOutputOverSamplingRatio(int dacOversamplingRatio)
        {
            this.dacOversamplingRatio = dacOversamplingRatio;
            return this;
        }
        /// <summary>
        /// The left and right bound fractions, 0.0 and 1.0 by default, reach only the default
        /// ContiguousSpectrumIteratorProvider; they have no effect when an iterator provider is
        /// supplied.
        /// </summary>
        protected double leftBoundFraction { get; set; } = 0.0;
        public FourierAnalysisBuilder SpectrumLeftBoundFraction(double leftBoundFraction)
        {
            this.leftBoundFraction = leftBoundFraction;
            return this;
        }
        protected double rightBoundFraction { get; set; } = 1.0;
        public FourierAnalysisBuilder SpectrumRightBoundFraction(double rightBoundFraction)
        {
            this.rightBoundFraction = rightBoundFraction;
            return this;
        }
        /// <summary>
        /// Radius given to the default SpectralSpreadingSpurAmplitudeCalc; zero by default.
        /// </summary>
        protected uint spectralSpreadingRadius { get; set; } = 0;
        public FourierAnalysisBuilder SpectralSpreadingRadius(uint spectralSpreadingRadius)
        {
            this.spectralSpreadingRadius = spectralSpreadingRadius;
            return this;
        }
        /// <summary>
        /// Honored only for complex sample data, since Build overwrites it for real data.
        /// </summary>
        protected Symmetries spectrumSymmetry { get; set; }
        public FourierAnalysisBuilder SpectrumSymmetry(Symmetries symmetry)
        {
            spectrumSymmetry = symmetry;
            return this;
        }
        /// <summary>
        /// Passed to the typical and DAC N-tone analyses; the noise-only analysis does not receive
        /// it.
        /// </summary>
        protected bool subtractNoiseFromSpurAmplitude { get; set; } = true;
        public FourierAnalysisBuilder SubtractNoiseFromSpurAmplitude(bool subtractNoiseFromSpurAmplitude)
        {
            this.subtractNoiseFromSpurAmplitude = subtractNoiseFromSpurAmplitude;
            return this;
        }
        /// <summary>
        /// IFrequencyTransformer.
        /// 
        /// This method transforms the frequencies in a spectrum to account for mixers, and so on... It does not perform
        /// a transformation from the time domain to the frequency domain.
        /// 
        /// Default transformer: It multiplies the spectrum by spectrumMultiplier and mixes (MixableTieUp) the spectrum
        /// with postMix.
        /// </summary>
        protected IFrequencyTransformer frequencyTransformer { get; set; }
        /// <summary>
        /// A supplied transformer replaces the default multiply-and-mix one, so spectrumMultiplier,
        /// postMix and the fs/4 complex-to-real mix are then not used.
        /// </summary>
        public FourierAnalysisBuilder FrequencyTransformer(IFrequencyTransformer frequencyTransformer)
        {
            this.frequencyTransformer = frequencyTransformer;
            return this;
        }
        /// <summary>
        /// When set, it takes precedence over both amplitude spectrum data and time-domain data.
        /// Its PreserveData, WindowingRoutine and UseCgScale are overwritten on each Build, and
        /// because the object is shared those changes stay on it.
        /// </summary>
        protected IAmplitudeSpectrumProvider amplitudeSpectrumProvider { get; set; }
        public FourierAnalysisBuilder AmplitudeSpectrumProvider(IAmplitudeSpectrumProvider amplitudeSpectrumProvider)
        {
            this.amplitudeSpectrumProvider = amplitudeSpectrumProvider;
            return this;
        }
        /// <summary>
        /// Stored untyped so one property can hold a provider for any analysis type. The helper
        /// casts it to the provider type of the analysis it builds, and a mismatched type parameter
        /// fails with InvalidCastException at Build.
        /// </summary>
        protected object spectrumIteratorProvider { get; set; }
        public FourierAnalysisBuilder SetSpectrumIteratorProvider<T>(ISpectrumIteratorProvider<T> spectrumIteratorProvider) where T : IFFTAnalysisWrapper
        {
            this.spectrumIteratorProvider = spectrumIteratorProvider;
            return this;
        }
        protected object spurAmplitudeCalculator { get; set; }
        /// <summary>
        /// Same untyped storage and cast-at-build rule as spectrumIteratorProvider.
        /// </summary>
        public FourierAnalysisBuilder SpurAmplitudeCalculator<T>(ISpurAmplitudeCalc<T> spurAmplitudeCalculator) where T : IFFTAnalysisWrapper
        {
            this.spurAmplitudeCalculator = spurAmplitudeCalculator;
            return this;
        }

        /// <summary>
        /// Whatever type parameter is used when setting it, both tone paths cast this to
        /// IPerformanceSpecCalc&lt;IHasSpurs&gt;.
        /// </summary>
        protected object carrierWaveAmplitudeCalc { get; set; }
        public FourierAnalysisBuilder CarrierWaveAmplitudeCalculator<T>(IPerformanceSpecCalc<T> carrierWaveAmplitudeCalculator) where T : IHasKnownCarrierWave
        {
            this.carrierWaveAmplitudeCalc = carrierWaveAmplitudeCalculator;
            return this;
        }
        /// <summary>
        /// Used only when no calculator object was supplied. GreatestComponentAmplitude and
        /// LeastComponentAmplitude pick the greatest-tone and least-tone calculators; any other
        /// value, including SumOfComponentAmplitudes, picks the N-tone calculator.
        /// </summary>
        protected CarrierWaveAmplitudeCalculators carrierWaveAmplitudeCalculatorType { get; set; }
        public FourierAnalysisBuilder CarrierWaveAmplitudeCalculator(CarrierWaveAmplitudeCalculators carrierWaveAmplitudeCalculatorType)
        {
            this.carrierWaveAmplitudeCalculatorType = carrierWaveAmplitudeCalculatorType;
            return this;
        }
        /// <summary>
        /// A supplied provider bypasses fundamentalTonesProviderEnum entirely.
        /// </summary>
        protected IFundamentalTonesProvider fundamentalTonesProvider { get; set; }
        public FourierAnalysisBuilder FundamentalTonesProvider(IFundamentalTonesProvider fundamentalTonesProvider)
        {
            this.fundamentalTonesProvider = fundamentalTonesProvider;
            return this;
        }
        /// <summary>
        /// Unspecified falls to the helper's default case: fixed tones when tones were given, the
        /// highest-bin provider otherwise.
        /// </summary>
        protected FundamentalToneProvidersEnum fundamentalTonesProviderEnum { get; set; } = FundamentalToneProvidersEnum.Unspecified;
        public FourierAnalysisBuilder FundamentalTonesProvider(FundamentalToneProvidersEnum fundamentalTonesProviderEnum)
        {
            this.fundamentalTonesProviderEnum = fundamentalTonesProviderEnum;
            return this;
        }
        protected object spurProvider { get; set; }
        /// <summary>
        /// Same untyped storage and cast-at-build rule as spectrumIteratorProvider; the noise-only
        /// path never uses it.
        /// </summary>
        public FourierAnalysisBuilder SpurProvider<T>(ISpurProvider<T> spurProvider) where T : IFFTAnalysisWrapper
        {
            this.spurProvider = spurProvider;
            return this;
        }

        protected IWindowingRoutine windowingRoutine { get; set; }
        protected bool useCgScale { get; set; } = false;
        public FourierAnalysisBuilder WindowingRoutine(IWindowingRoutine windowingRoutine)
        {
            // Assigns a null window cache to the routine and leaves CG scaling off.
            return this.WindowingRoutine(windowingRoutine, null);
        }
        public FourierAnalysisBuilder WindowingRoutine(IWindowingRoutine windowingRoutine, IWindowCache windowCache, bool useCgScale = false)
        {
            this.windowingRoutine = windowingRoutine;
            // The routine is dereferenced here, so it must not be null.
            this.windowingRoutine.WindowCache = windowCache;
            // Reaches the amplitude spectrum provider through the helper on each Build.
            this.useCgScale = useCgScale;
            return this;
        }


        /// <summary>
        /// These four calculators are assigned only by the helper, which creates a default for each
        /// one that is null. The noise-only path fills only largestSpurCalc and noiseFloorCalc.
        /// </summary>
        protected object largestSpurCalc { get; set; }

        protected object thdCalc { get; set; }

        protected object inconstantErrorCalc { get; set; }

        protected object noiseFloorCalc { get; set; }



        /// <summary>
        /// Sets the same defaults as the property initializers, plus a sample rate and full-scale
        /// amplitude of 1.0 and real sample data.
        /// </summary>
        public FourierAnalysisBuilder()
        {
            this.sampleRate = 1.0;
            this.isSampleDataComplex = false;
            this.fullScaleAmplitude = 1.0;
            this.maxSpurOrder = 6;
            this.spectrumMultiplier = 1.0;
            this.postMix = 0;
            this.nTones = 1;
            this.dacInterpolationFactor = 1;
            this.dacOversamplingRatio = 1;
            this.leftBoundFraction = 0.0;
            this.rightBoundFraction = 1.0;
            this.spectralSpreadingRadius = 0;
            this.postMixValueHasBeenInitialized = false;
            this.fundamentalTonesProviderEnum = FundamentalToneProvidersEnum.Unspecified;
        }
        /// <summary>
        /// Alternate code for abstract factory pattern of FFT analysis solutions.
        /// </summary>
        virtual public IFFTAnalysisWrapper Build()
        {
            // A real signal's spectrum mirrors about Nyquist, so the symmetry is forced regardless
            // of SpectrumSymmetry.
            if (!isSampleDataComplex)
            {
                spectrumSymmetry = Symmetries.SymmetricAboutNyquist;
            }
            // The helper is a separate object, so defaults it creates (providers, calculators,
            // transformer) are not written back into this builder and a later Build creates new
            // ones. Objects passed in by reference, such as an amplitude spectrum provider, are
            // shared and changed by it.
            var helper = new InnerFourierAnalysisBuilderHelper
            {
                amplitudeSpectrum = this.amplitudeSpectrum,
                amplitudeSpectrumIsOwned = this.amplitudeSpectrumIsOwned,
                amplitudeSpectrumProvider = this.amplitudeSpectrumProvider,
                carrierWaveAmplitudeCalc = this.carrierWaveAmplitudeCalc,
                carrierWaveAmplitudeCalculatorType = this.carrierWaveAmplitudeCalculatorType,
                dacInterpolationFactor = this.dacInterpolationFactor,
                dacOversamplingRatio = this.dacOversamplingRatio,
                frequencyTransformer = this.frequencyTransformer,
                fullScaleAmplitude = this.fullScaleAmplitude,
                fundamentalTones = this.fundamentalTones,
                fundamentalTonesProvider = this.fundamentalTonesProvider,
                fundamentalTonesProviderEnum = this.fundamentalTonesProviderEnum,
                hasPostMix = this.hasPostMix,
                inconstantErrorCalc = this.inconstantErrorCalc,
                isComplexToReal = this.isComplexToReal,
                isSampleDataComplex = this.isSampleDataComplex,
                largestSpurCalc = this.largestSpurCalc,
                leftBoundFraction = this.leftBoundFraction,
                maxSpurOrder = this.maxSpurOrder,
                noiseFloorCalc = this.noiseFloorCalc,
                nTones = this.nTones,
                postMix = this.postMix,
                postMixValueHasBeenInitialized = this.postMixValueHasBeenInitialized,
                rightBoundFraction = this.rightBoundFraction,
                sampleRate = this.sampleRate,
                spectralSpreadingRadius = this.spectralSpreadingRadius,
                spectrumIteratorProvider = this.spectrumIteratorProvider,
                spectrumMultiplier = this.spectrumMultiplier,
                spectrumSymmetry = this.spectrumSymmetry,
                subtractNoiseFromSpurAmplitude = this.subtractNoiseFromSpurAmplitude,
                spurAmplitudeCalculator = this.spurAmplitudeCalculator,
                spurProvider = this.spurProvider,
                thdCalc = this.thdCalc,
                timeDomainData = this.timeDomainData,
                // After timeDomainData, whose setter marks the data clean again.
                areTimeDomainDataClean = this.areTimeDomainDataClean,
                timeDomainDataIsOwned = this.timeDomainDataIsOwned,
                windowingRoutine = this.windowingRoutine,
                useCgScale = this.useCgScale,
                bufferProvider = this.bufferProvider
            };
            // Throws InvalidOperationException when neither a data source nor a provider is set,
            // or when the copied time-domain data is marked unclean.
            IFFTAnalysisWrapper target = helper.Build();

            // Without preservation the samples are marked unclean. Example: TimeDomainData(x),
            // PreserveData(false), Build succeeds; a second Build throws until TimeDomainData
            // supplies new samples.
            if(this.timeDomainData != null && !preserveData)
            {
                areTimeDomainDataClean = false;
            }

            return target;
        }
    }


    /// <summary>
    /// Actually, it doesn't just build.
    /// </summary>
    sealed internal class InnerFourierAnalysisBuilderHelper : FourierAnalysisBuilder
    {
        /// <summary>
        /// Resolves unset components in a fixed order: the amplitude spectrum provider and its
        /// settings, the frequency transformer, then, unless the analysis is noise-only, the tone
        /// provider and carrier calculator, and finally the path-specific calculators in the chosen
        /// build method.
        /// </summary>
        public override IFFTAnalysisWrapper Build()
        {
            double mixTotal = this.postMix;
            if (this.isComplexToReal)
            {
                // Example: sampleRate 100 with postMix 5 and complex-to-real data gives mixTotal
                // 30.
                mixTotal += this.sampleRate / 4.0; // extra mix by fs/4 to clean up the spectrum
            }
            // Checked before any provider is chosen, so stale samples make Build fail even when a
            // supplied provider or amplitude spectrum would have been used instead.
            if (timeDomainData != null)
            {
                if (!areTimeDomainDataClean)
                    throw new InvalidOperationException("Build method was called a second time without providing new sample data.");
            }
            // Source precedence: a supplied provider, then amplitude spectrum data, then
            // time-domain data; with none of them Build throws.
            if (amplitudeSpectrumProvider == null)
            {
                if (amplitudeSpectrum != null)
                {
                    // Wrapping the given spectrum skips the FFT; the windowing routine is still
                    // assigned to this provider below.
                    amplitudeSpectrumProvider = new TrivialAmplitudeSpectrumProvider(amplitudeSpectrum);
                }
                else if (timeDomainData != null)
                {
                    // The phase flag is only forwarded as the FFTW provider's third constructor
                    // argument.
                    if (isPhaseInfoProvided)
                        amplitudeSpectrumProvider = new FFTWAmplitudeSpectrumProvider(timeDomainData, bufferProvider, true);
                    else
                        amplitudeSpectrumProvider = new FFTWAmplitudeSpectrumProvider(timeDomainData, bufferProvider, false);

                }
                else
                    throw new InvalidOperationException("Neither time domain data nor amplitude spectrum data were provided.");
            }

            // An averaging provider receives the builder's buffer provider, replacing whatever it
            // held, on every build.
            if (amplitudeSpectrumProvider is AveragingAmplitudeSpectrumProvider averagingAmplitudeSpectrumProvider)
            {
                averagingAmplitudeSpectrumProvider.BufferProvider = this.bufferProvider;
            }
            // Preservation is requested only when preserveData holds and some input array came
            // from outside (TimeDomainData(double[]), an enqueue or AmplitudeSpectrumData); when
            // every input is a copy the builder made itself, the result is false.
            amplitudeSpectrumProvider.PreserveData = (this.preserveData && (!timeDomainDataIsOwned || !amplitudeSpectrumIsOwned));
            amplitudeSpectrumProvider.WindowingRoutine = windowingRoutine;
            amplitudeSpectrumProvider.UseCgScale = useCgScale;

            if (frequencyTransformer == null)
            {
                // Built for each Build call from spectrumMultiplier and mixTotal.
                frequencyTransformer = new MultiplyAndMixFrequencyTransformer(spectrumMultiplier, mixTotal);
            }
            // Noise-only needs both zero tones and no explicit tones; the tone provider and
            // carrier calculator are then never created.
            if (nTones == 0 && fundamentalTones == null)
            {
                return this.BuildNoiseOnly();

            }

            // these next two are really for the spur finder

            if (fundamentalTonesProvider == null)
            {
                // An explicit enum value wins over the presence of tones: FixedFundamentalTones
                // and MirrorImageFundamentalTones use fundamentalTones as given, and
                // HighestBinFundamentalTones uses nTones even when tones were supplied.
                switch (fundamentalTonesProviderEnum)
                {
                    case FundamentalToneProvidersEnum.FixedFundamentalTones:
                        fundamentalTonesProvider = new FixedFundamentalTonesProvider(fundamentalTones);
                        break;
                    case FundamentalToneProvidersEnum.MirrorImageFundamentalTones:
                        fundamentalTonesProvider = new MirrorImageFundamentalTonesProvider(fundamentalTones);
                        break;
                    case FundamentalToneProvidersEnum.HighestBinFundamentalTones:
                        fundamentalTonesProvider = new HighestBinFundamentalTonesProvider(nTones);
                        break;
                    default:
                        // Example: with the enum Unspecified, FundamentalTone(1e6) gives a fixed
                        // provider, while NumberOfTones(2) alone gives a highest-bin provider
                        // built with 2.
                        if (fundamentalTones != null)
                        {
                            fundamentalTonesProvider = new FixedFundamentalTonesProvider(fundamentalTones);
                        }
                        else
                        {
                            fundamentalTonesProvider = new HighestBinFundamentalTonesProvider(nTones);
                        }
                        break;
                }
            }

            if (carrierWaveAmplitudeCalc == null)
            {
                switch (carrierWaveAmplitudeCalculatorType)
                {
                    case CarrierWaveAmplitudeCalculators.GreatestComponentAmplitude:
                        carrierWaveAmplitudeCalc = new GreatestToneCarrierWaveAmplitudeCalc();
                        break;
                    case CarrierWaveAmplitudeCalculators.LeastComponentAmplitude:
                        carrierWaveAmplitudeCalc = new LeastToneCarrierWaveAmplitudeCalc();
                        break;
                    case CarrierWaveAmplitudeCalculators.SumOfComponentAmplitudes:
                        // SumOfComponentAmplitudes and the default branch build the same
                        // calculator, so an unset type gives the N-tone calculator.
                        carrierWaveAmplitudeCalc = new NToneCarrierWaveAmplitudeCalc();
                        break;
                    default:
                        carrierWaveAmplitudeCalc = new NToneCarrierWaveAmplitudeCalc();
                        break;
                }
            }
            // Example: DACInterpolationFactor(2) with ratio 1 takes the DAC path; only 1 and 1
            // take the typical path.
            if(1 == dacInterpolationFactor && 1 == dacOversamplingRatio)
            {
                return this.BuildNTone();
            }
            else
            {
                return this.BuildDACNTone();
            }

        }

        /// <summary>
        /// Fills each unset component with a default typed for MultipleNyquistNToneAnalysis and
        /// constructs a DACNToneAnalysis; caller-supplied components must use that same type
        /// parameter or the casts below throw.
        /// </summary>
        private IFFTAnalysisWrapper BuildDACNTone()
        {
            #region advanced initiailization (if the builder didn't provide expected default values)

            // Each default is created only when the field is null, so supplied components always
            // win; the bound fractions and spreading radius reach only these defaults.
            if (spectrumIteratorProvider == null)
                spectrumIteratorProvider = new ContiguousSpectrumIteratorProvider<MultipleNyquistNToneAnalysis>(leftBoundFraction, rightBoundFraction);

            if (spurAmplitudeCalculator == null)
                spurAmplitudeCalculator = new SpectralSpreadingSpurAmplitudeCalc<MultipleNyquistNToneAnalysis>(spectralSpreadingRadius);

            // Uses DAC harmonic bands rather than the plain harmonic spur provider of the typical
            // path, still bounded by maxSpurOrder.
            if (spurProvider == null)
                spurProvider = new DACHarmonicBandProvider<MultipleNyquistNToneAnalysis>(maxSpurOrder);

            if (largestSpurCalc == null)
                largestSpurCalc = new HasSpursLargestSpurCalc<MultipleNyquistNToneAnalysis>();

            if (thdCalc == null)
                thdCalc = new BasicTHDCalc<MultipleNyquistNToneAnalysis>();

            if (inconstantErrorCalc == null)
                inconstantErrorCalc = new InconstantErrorCalc<MultipleNyquistNToneAnalysis>();
            if (noiseFloorCalc == null)
                noiseFloorCalc = new AverageBinNoiseFloorCalc<MultipleNyquistNToneAnalysis>();
            #endregion
            // The DAC interpolation factor and oversampling ratio are passed on only here; the
            // typical and noise-only analyses do not take them.
            return new DACNToneAnalysis(
                    frequencyTransformer: frequencyTransformer,
                amplitudeSpectrumProvider: amplitudeSpectrumProvider,
                spectrumIteratorProvider: (ISpectrumIteratorProvider<MultipleNyquistNToneAnalysis>)spectrumIteratorProvider,
                spurAmplitudeCalculator: (ISpurAmplitudeCalc<MultipleNyquistNToneAnalysis>)spurAmplitudeCalculator,
                spurProvider: (ISpurProvider<MultipleNyquistNToneAnalysis>)spurProvider,
                noiseFloorCalc: (INoiseFloorCalc<MultipleNyquistNToneAnalysis>)noiseFloorCalc,
                carrierWaveAmplitudeCalc: (IPerformanceSpecCalc<IHasSpurs>)carrierWaveAmplitudeCalc,
                fundamentalTonesProvider: fundamentalTonesProvider,
                largestSpurAmplitudeCalc: (ILargestSpurCalc<MultipleNyquistNToneAnalysis>)largestSpurCalc,
                thdCalc: (IPerformanceSpecCalc<MultipleNyquistNToneAnalysis>)thdCalc,
                inconstantErrorCalc: (IPerformanceSpecCalc<MultipleNyquistNToneAnalysis>)inconstantErrorCalc,
                fullScaleAmplitude: fullScaleAmplitude,
                sampleRate: sampleRate,
                isSampleDataComplex: isSampleDataComplex,
                isComplexToReal: isComplexToReal,
                spectrumSymmetry: spectrumSymmetry,
                subtractNoiseFromSpurAmplitude: subtractNoiseFromSpurAmplitude,
                dacInterpolationFactor: dacInterpolationFactor,
                dacOversamplingRatio: dacOversamplingRatio);
        }

        /// <summary>
        /// Same default filling as the DAC path but typed for TypicalNToneAnalysis, with
        /// HarmonicSpurProvider for spurs.
        /// </summary>
        private IFFTAnalysisWrapper BuildNTone()
        {
            #region advanced initiailization (if the builder didn't provide expected default values)

            if (spectrumIteratorProvider == null)
                spectrumIteratorProvider = new ContiguousSpectrumIteratorProvider<TypicalNToneAnalysis>(leftBoundFraction, rightBoundFraction);

            if (spurProvider == null)
                spurProvider = new HarmonicSpurProvider<TypicalNToneAnalysis>(maxSpurOrder);

            if (largestSpurCalc == null)
                largestSpurCalc = new HasSpursLargestSpurCalc<TypicalNToneAnalysis>();

            if (thdCalc == null)
                thdCalc = new BasicTHDCalc<TypicalNToneAnalysis>();

            if (inconstantErrorCalc == null)
                inconstantErrorCalc = new InconstantErrorCalc<TypicalNToneAnalysis>();
            if (noiseFloorCalc == null)
                noiseFloorCalc = new AverageBinNoiseFloorCalc<TypicalNToneAnalysis>();
            if (spurAmplitudeCalculator == null)
                spurAmplitudeCalculator = new SpectralSpreadingSpurAmplitudeCalc<TypicalNToneAnalysis>(spectralSpreadingRadius);
            #endregion
            // The casts here require supplied components to target TypicalNToneAnalysis;
            // carrierWaveAmplitudeCalc is cast to IPerformanceSpecCalc<IHasSpurs> as on the DAC
            // path.
            return new TypicalNToneAnalysis(
                frequencyTransformer: frequencyTransformer,
                amplitudeSpectrumProvider: amplitudeSpectrumProvider,
                spectrumIteratorProvider: (ISpectrumIteratorProvider<TypicalNToneAnalysis>)spectrumIteratorProvider,
                spurAmplitudeCalculator: (ISpurAmplitudeCalc<TypicalNToneAnalysis>)spurAmplitudeCalculator,
                spurProvider: (ISpurProvider<TypicalNToneAnalysis>)spurProvider,
                noiseFloorCalc: (INoiseFloorCalc<TypicalNToneAnalysis>)noiseFloorCalc,
                carrierWaveAmplitudeCalc: (IPerformanceSpecCalc<IHasSpurs>)carrierWaveAmplitudeCalc,
                fundamentalTonesProvider: fundamentalTonesProvider,
                largestSpurAmplitudeCalc: (ILargestSpurCalc<TypicalNToneAnalysis>)largestSpurCalc,
                thdCalc: (IPerformanceSpecCalc<TypicalNToneAnalysis>)thdCalc,
                inconstantErrorCalc: (IPerformanceSpecCalc<TypicalNToneAnalysis>)inconstantErrorCalc,
                fullScaleAmplitude: fullScaleAmplitude,
                sampleRate: sampleRate,
                isSampleDataComplex: isSampleDataComplex,
                isComplexToReal: isComplexToReal,
                spectrumSymmetry: spectrumSymmetry,
                subtractNoiseFromSpurAmplitude: subtractNoiseFromSpurAmplitude);
        }

        /// <summary>
        /// Fills only what a noise-only analysis takes: the iterator, spur amplitude, largest-spur
        /// and noise-floor calculators. The spur provider, THD, inconstant-error and carrier
        /// settings are not used.
        /// </summary>
        private IFFTAnalysisWrapper BuildNoiseOnly()
        {
            #region advanced initiailization (if the builder didn't provide expected default values)

            if (spectrumIteratorProvider == null)
                spectrumIteratorProvider = new ContiguousSpectrumIteratorProvider<NoiseOnlyAnalysis>(leftBoundFraction, rightBoundFraction);

            if (spurAmplitudeCalculator == null)
                spurAmplitudeCalculator = new SpectralSpreadingSpurAmplitudeCalc<NoiseOnlyAnalysis>(spectralSpreadingRadius);
            // Uses noise-only variants of the largest-spur and noise-floor calculators instead of
            // HasSpursLargestSpurCalc and AverageBinNoiseFloorCalc.
            if (largestSpurCalc == null)
                largestSpurCalc = new NoiseOnlyLargestSpurCalc<NoiseOnlyAnalysis>();



            if (noiseFloorCalc == null)
                noiseFloorCalc = new NoiseOnlyCalc<NoiseOnlyAnalysis>();
            #endregion
            // Spectrum symmetry and full-scale amplitude still reach this analysis, so real data
            // is treated as Nyquist-symmetric here too.
            return new NoiseOnlyAnalysis(
                frequencyTransformer: frequencyTransformer,
                amplitudeSpectrumProvider: amplitudeSpectrumProvider,
                spectrumIteratorProvider: (ISpectrumIteratorProvider<NoiseOnlyAnalysis>)spectrumIteratorProvider,
                spurAmplitudeCalc: (ISpurAmplitudeCalc<NoiseOnlyAnalysis>)spurAmplitudeCalculator,
                largestSpurCalc: (ILargestSpurCalc<NoiseOnlyAnalysis>)largestSpurCalc,
                noiseFloorCalc: (INoiseFloorCalc<NoiseOnlyAnalysis>)noiseFloorCalc,
                fullScaleAmplitude: fullScaleAmplitude,
                sampleRate: sampleRate,
                isSampleDataComplex: isSampleDataComplex,
                isComplexToReal: isComplexToReal,
                spectrumSymmetry: spectrumSymmetry);
        }
    }
}
