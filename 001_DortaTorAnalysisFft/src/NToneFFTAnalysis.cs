using System;
using System.Collections.Generic;
using System.Linq;


namespace DortaTor.Analysis.Fft
{
    /// <summary>
    /// An abstract version of NToneFFTAnalysis implementing the need to have fundamental tones specified before creation and spur analysis.
    /// </summary>
    /// <typeparam name="T">The FftAnalysis being analyzed so that spur analysis can be ran on it and carrier wave info can be generated.</typeparam>
    public abstract class NToneFFTAnalysis<T> : CoreFFTAnalysis<T>, IHasSpurs, IHasKnownCarrierWave, IHasNoiseConcept where T : NToneFFTAnalysis<T>
    {
        /// <summary>
        /// The list of fundamental tone captured untransformed and un aliased.
        /// </summary>
        public double[] UntransformedFundamentalTones
        {
            // Throws rather than returning null so a caller cannot mistake a missing tone list for
            // an empty one.
            get
            {
                if (untransformedFundamentalTones == null)
                {
                    throw new InvalidOperationException("Getter was called on Untransformed Fundamental Tones without assigning a value first.");
                }
                else
                {
                    // Returns a copy, so a caller that edits the array never changes the tones the
                    // analyzers work from.
                    return untransformedFundamentalTones.Clone() as double[];
                }
            }
        }

        /// <summary>
        /// Set once by the constructor from the fundamental tones provider; subclasses may replace
        /// it, but only this backing array is ever read.
        /// </summary>
        protected double[] untransformedFundamentalTones
        {
            get;
            set;
        }

        /// <summary>
        /// The three helper analyzers hold a reference back to this object and do the actual spur,
        /// carrier wave and noise work; the public members below only forward to them.
        /// </summary>
        HasExcludeBandsAnalyzer<T> EBAnalyzer { get; }
        HasKnownCarrierWaveAnalyzer<T> CWAnalyzer { get; }
        HasNoiseConceptAnalyzer<T> NoiseAnalyzer { get; }

        /// <summary>
        /// Initializes a NToneFFTAnalysis with the specified fundamental tones and other pertinent information.
        /// </summary>
        /// <param name="frequencyTransformer">The object that will take care of aliasing of raw frequencies.</param>
        /// <param name="amplitudeSpectrumProvider">The object that will supply the amplitude spectrum to build spur lists from.</param>
        /// <param name="spectrumIteratorProvider">The object that will supply a sequence of bins and provide more info about the spectrum.</param>
        /// <param name="spurAmplitudeCalculator">The object that will take care of the spur amplitude calculations.</param>
        /// <param name="spurProvider">The object that will take care of building the various spur information including harmonic, image.</param>
        /// <param name="carrierWaveAmplitudeCalc">The object that takes the fundamental spur information and generates an overall amplitude of the tone.</param>
        /// <param name="fundamentalTonesProvider">The object that takes care of generating the list of fundamentals.</param>
        /// <param name="largestSpurAmplitudeCalc">The object that figures out the largest spur.</param>
        /// <param name="thdCalc">The object that figures out the total harmonic distortion for the given spur provider.</param>
        /// <param name="inconstantErrorCalc">The object that figures out inconstant error for the given spur provider.</param>
        /// <param name="noiseFloorCalc">The object that figures out noise floor at each bin.</param>
        /// <param name="fullScaleAmplitude">The highest number of volts this analyzer can handle.</param>
        /// <param name="sampleRate">The number of samples taken per second.</param>
        /// <param name="isSampleDataComplex">Whether the sample data is complex or not.</param>
        /// <param name="isComplexToReal">True if IsComplex is true and gets converted to real samples, False otherwise.</param>
        /// <param name="spectrumSymmetry">How the spectrum is symmetric across.</param>
        /// <param name="subtractNoiseFromSpurAmplitude">Whether to subtract noise from spur amplitude or not.</param>
        public NToneFFTAnalysis(
            IFrequencyTransformer frequencyTransformer,
            IAmplitudeSpectrumProvider amplitudeSpectrumProvider,
            ISpectrumIteratorProvider<T> spectrumIteratorProvider,
            ISpurAmplitudeCalc<T> spurAmplitudeCalculator,
            ISpurProvider<T> spurProvider,
            IPerformanceSpecCalc<IHasSpurs> carrierWaveAmplitudeCalc,
            IFundamentalTonesProvider fundamentalTonesProvider,
            ILargestSpurCalc<T> largestSpurAmplitudeCalc,
            IPerformanceSpecCalc<T> thdCalc,
            IPerformanceSpecCalc<T> inconstantErrorCalc,
            INoiseFloorCalc<T> noiseFloorCalc,
            double fullScaleAmplitude,
            double sampleRate,
            bool isSampleDataComplex,
            bool isComplexToReal,
            Symmetries spectrumSymmetry,
            bool subtractNoiseFromSpurAmplitude)
            : base(
                frequencyTransformer,
                amplitudeSpectrumProvider,
                spectrumIteratorProvider,
                spurAmplitudeCalculator,
                fullScaleAmplitude,
                sampleRate,
                isSampleDataComplex,
                isComplexToReal,
                spectrumSymmetry)
        {
            // Runs inside the constructor, so the provider and the analyzers below receive an
            // object whose subclass fields are not yet set; they must not read subclass state at
            // this point.
            untransformedFundamentalTones = fundamentalTonesProvider.GetFundamentalTones(this as T);
            // "this as T" is never null here because the type constraint makes every concrete
            // instance a T.
            EBAnalyzer = new HasExcludeBandsAnalyzer<T>(this as T, spurProvider, carrierWaveAmplitudeCalc, thdCalc);
            CWAnalyzer = new HasKnownCarrierWaveAnalyzer<T>(this as T, largestSpurAmplitudeCalc, inconstantErrorCalc);
            NoiseAnalyzer = new HasNoiseConceptAnalyzer<T>(this as T, noiseFloorCalc);
            // Assigned last, so nothing called earlier in this constructor sees the value passed
            // in.
            SubtractNoiseFromSpurAmplitude = subtractNoiseFromSpurAmplitude;
        }

        public bool SubtractNoiseFromSpurAmplitude { get; }

        /// <summary>
        /// Converts raw amplitude to dBc values.
        /// </summary>
        /// <param name="rawAmplitude">Amplitude in linear volts.</param>
        /// <returns>dBc values</returns>
        public double ConvertRawAmplitudeToDBc(double rawAmplitude)
        {
            return CWAnalyzer.ConvertRawAmplitudeToDBc(rawAmplitude);
        }

        /// <summary>
        /// Gets the noise at the given bin.
        /// </summary>
        /// <param name="binLocation">Bin to get noise from in bin units.</param>
        /// <returns>The amplitude of the noise at the given bin.</returns>
        public double GetNoiseFloorAtBin(uint binLocation)
        {
            return NoiseAnalyzer.GetNoiseFloorAtBin(binLocation);
        }

        /// <summary>
        /// The carrier wave amplitude comes from the exclude bands analyzer, which takes the
        /// carrier wave calculator, not from CWAnalyzer.
        /// </summary>
        public double CarrierWaveAmplitudeRaw => EBAnalyzer.CarrierWaveAmplitudeRaw;
        public double CarrierWaveAmplitudeDBFS => ConvertRawAmplitudeToDBFS(CarrierWaveAmplitudeRaw);
        public ISpur[] SpursWithoutAmplitudes => EBAnalyzer.SpursWithoutAmplitudes;
        public ISpur[] Spurs => EBAnalyzer.Spurs;
        public ISpur[] Fundamentals => EBAnalyzer.Fundamentals;
        public double TotalNoiseAmplitudeRaw => NoiseAnalyzer.TotalNoiseAmplitudeRaw;
        /// <summary>
        /// dBc figures are relative to the carrier wave, while dBFS figures are relative to the
        /// full scale amplitude.
        /// </summary>
        public double TotalNoiseAmplitudeDBc => ConvertRawAmplitudeToDBc(TotalNoiseAmplitudeRaw);
        public double TotalNoiseAmplitudeDBFS => ConvertRawAmplitudeToDBFS(TotalNoiseAmplitudeRaw);
        /// <summary>
        /// Bin 0 is passed as the single value that stands for the average noise floor.
        /// </summary>
        public double AvgBinNoise => GetNoiseFloorAtBin(0);
        public double NoiseSpectralDensity => NoiseAnalyzer.NoiseSpectralDensity;
        /// <summary>
        /// NSD is only a short alias of NoiseSpectralDensity.
        /// </summary>
        public double NSD => NoiseSpectralDensity;
        public Spur LargestSpur => CWAnalyzer.LargestSpur;
        public double LargestSpurAmplitudeRaw => LargestSpur.AmplitudeRaw;
        public double LargestSpurAmplitudeDBc => ConvertRawAmplitudeToDBc(LargestSpurAmplitudeRaw);
        public Spur WorstOther => EBAnalyzer.WorstOther;
        public double WorstOtherAmplitudeDBc => ConvertRawAmplitudeToDBc(WorstOther.AmplitudeRaw);
        public double InconstantErrorRaw => CWAnalyzer.InconstantErrorRaw;
        public double InconstantErrorDBc => ConvertRawAmplitudeToDBc(InconstantErrorRaw);
        /// <summary>
        /// Noise below full scale as a positive number; for example, noise at -70 dBFS gives an
        /// SNRFS of 70.
        /// </summary>
        public double SNRFS => -TotalNoiseAmplitudeDBFS;
        public double DynamicRange => SNRFS;
        /// <summary>
        /// The largest spur sits below the carrier, so its dBc is negative; for example, -80 dBc
        /// gives an SFDR of 80.
        /// </summary>
        public double SFDR => -LargestSpurAmplitudeDBc;
        /// <summary>
        /// SINAD is the negated inconstant error in dBc, so all noise and distortion counted by
        /// that calculator goes into it.
        /// </summary>
        public double SINAD => -InconstantErrorDBc;
        /// <summary>
        /// Inverts SINAD = 6.02·N + 1.76 dB; for example, a SINAD of 62 dB gives (62 - 1.76) / 6.02
        /// ≈ 10.0 effective bits.
        /// </summary>
        public double ENOB => (SINAD - 1.76) / 6.02;
        public double SNR => -TotalNoiseAmplitudeDBc;
        /// <summary>
        /// The same THD value is shown against two references: full scale here, and the carrier on
        /// the next line.
        /// </summary>
        public double THDdBFS => ConvertRawAmplitudeToDBFS(EBAnalyzer.THD);
        public double THDdBc => ConvertRawAmplitudeToDBc(EBAnalyzer.THD);

        /// <summary>
        /// The bin order and range come from the injected provider, so this class does not decide
        /// how symmetry limits the loop.
        /// </summary>
        protected override IEnumerable<int> GetSpectrumIterator()
        {
            return SpectrumIteratorProvider.GetSpectrumIterator(this as T);
        }

        protected override double GetSpectralLengthInHertz()
        {
            return SpectrumIteratorProvider.GetSpectralLengthInHertz(this as T);
        }

        /// <summary>
        /// Sent to the noise analyzer so that noise can be subtracted when
        /// SubtractNoiseFromSpurAmplitude is set.
        /// </summary>
        public override double CalculateSpurAmplitude(ISpur spur)
        {
            return NoiseAnalyzer.CalculateSpurAmplitude(spur);
        }

        /// <summary>
        /// The cone is taken straight from the spur amplitude calculator and does not go through
        /// the noise analyzer.
        /// </summary>
        public override void CalculateSpurAmplitudeCone(ISpur spur, out int leftBin, out int rightBin)
        {
            SpurAmplitudeCalc.AmplitudeCone(this as T, spur, out leftBin, out rightBin);
        }
    }
}
