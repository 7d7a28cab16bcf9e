/*
 * Extends the core FFT analysis for a signal with known fundamental tones. It delegates to three
 * helper analyzers that each hold a reference to this object. One uses the spur provider and THD
 * calculator, one uses the largest-spur and inconstant-error calculators, and one uses the
 * noise-floor calculator. Figures such as SNR, SFDR, SINAD and ENOB are recomputed on each read
 * from those analyzers' raw values through the dBc and dBFS conversions, and nothing is cached in
 * this class.
 */
using FFTAnalysis.Singletons;

namespace FFTAnalysis
{
    /// <summary>
    /// The self-referencing constraint lets a concrete subclass name itself as T, so the helper
    /// analyzers and strategies receive the concrete type.
    /// </summary>
    public abstract class NToneFFTAnalysis<T> : CoreFFTAnalysis<T>, IHasSpurs, IHasKnownCarrierWave, IHasNoiseConcept
        where T : NToneFFTAnalysis<T>
    {
        /// <summary>
        /// Returns a shallow copy of the stored tones, so a caller that changes the returned array
        /// does not alter this analysis.
        /// </summary>
        public double[] UntransformedFundamentalTones { get { return untransformedFundamentalTones.Clone() as double[]; } }
        protected double[] untransformedFundamentalTones { get; set; }

        private HasExcludeBandsAnalyzer<T> EBAnalyzer { get; }
        private HasKnownCarrierWaveAnalyzer<T> CWAnalyzer { get; }
        private HasNoiseConceptAnalyzer<T> NoiseAnalyzer { get; }
        public NToneFFTAnalysis(IFrequencyTransformer frequencyTransformer,
                                IAmplitudeSpectrumProvider<T> AmplitudeSpectrumProvider,
                                ISpectrumIteratorProvider<T> spectrumIteratorProvider,
                                ISpurAmplitudeCalc<T> spurAmplitudeCalculator,
                                ISpurProvider<T> spurProvider,
                                Interfaces.ILargestSpurCalc<T> largestSpurAmplitudeCalc,
                                IPerformanceSpecCalc<T> thdCalc,
                                IPerformanceSpecCalc<T> inconstantErrorCalc,
                                INoiseFloorCalc<T> noiseFloorCalc,
                                double[] fundamentalTones,
                                double fullScaleAmplitude,
                                double sampleRate,
                                bool isSampleDataComplex,
                                bool isComplexToReal,
                                Symmetries spectrumSymmetry)
                                : base(frequencyTransformer,
                                        AmplitudeSpectrumProvider,
                                        spectrumIteratorProvider,
                                        spurAmplitudeCalculator,
                                        fullScaleAmplitude,
                                        sampleRate,
                                        isSampleDataComplex,
                                        isComplexToReal,
                                        spectrumSymmetry)
        {
            // Keeps the caller's array reference rather than a copy, so later changes the caller
            // makes to fundamentalTones show through here.
            untransformedFundamentalTones = fundamentalTones;
            // The expression this as T is null unless this instance is a T, so a subclass must
            // declare itself, or a base of itself, as T. Each analyzer receives the object before
            // any derived constructor body has run.
            EBAnalyzer = new HasExcludeBandsAnalyzer<T>(this as T, spurProvider, thdCalc);
            CWAnalyzer = new HasKnownCarrierWaveAnalyzer<T>(this as T, largestSpurAmplitudeCalc, inconstantErrorCalc);
            NoiseAnalyzer = new HasNoiseConceptAnalyzer<T>(this as T, noiseFloorCalc);
        }

        public double ConvertRawAmplitudeToDBc(double rawAmplitude) { return CWAnalyzer.ConvertRawAmplitudeToDBc(rawAmplitude); }

        /// <summary>
        /// The carrier amplitude comes from EBAnalyzer, not from CWAnalyzer; the dBFS form below
        /// converts it through the base class.
        /// </summary>
        public double CarrierWaveAmplitudeRaw { get { return EBAnalyzer.CarrierWaveAmplitudeRaw; } }
        public double CarrierWaveAmplitudeDBFS { get { return ConvertRawAmplitudeToDBFS(CarrierWaveAmplitudeRaw); } }

        public ISpur[] SpursWithoutAmplitudes { get { return EBAnalyzer.SpursWithoutAmplitudes; } }
        public ISpur[] Spurs { get { return EBAnalyzer.Spurs; } }
        public ISpur[] Fundamentals { get { return EBAnalyzer.Fundamentals; } }

        public double TotalNoiseAmplitudeRaw { get { return NoiseAnalyzer.TotalNoiseAmplitudeRaw; } }
        public double TotalNoiseAmplitudeDBc { get { return ConvertRawAmplitudeToDBc(TotalNoiseAmplitudeRaw); } }
        public double TotalNoiseAmplitudeDBFS { get { return ConvertRawAmplitudeToDBFS(TotalNoiseAmplitudeRaw); } }
        public double AvgBinNoise { get { return NoiseAnalyzer.AvgBinNoise; } }
        public double NoiseSpectralDensity { get { return NoiseAnalyzer.NoiseSpectralDensity; } }
        /// <summary>
        /// Short alias that reads the same value as NoiseSpectralDensity.
        /// </summary>
        public double NSD { get { return NoiseSpectralDensity; } }

        public Spur LargestSpur { get { return CWAnalyzer.LargestSpur; } }
        public double LargestSpurAmplitudeRaw { get { return CWAnalyzer.LargestSpur.AmplitudeRaw; } }
        public double LargestSpurAmplitudeDBc { get { return ConvertRawAmplitudeToDBc(LargestSpurAmplitudeRaw); } }

        public Spur WorstOther { get { return EBAnalyzer.WorstOther; } }
        public double WorstOtherAmplitudeDBc { get { return ConvertRawAmplitudeToDBc(WorstOther.AmplitudeRaw); } }

        public double InconstantErrorRaw { get { return CWAnalyzer.InconstantErrorRaw; } }
        public double InconstantErrorDBc { get { return ConvertRawAmplitudeToDBc(InconstantErrorRaw); } }

        /// <summary>
        /// These ratios are negated decibel levels: a total noise of -70 dBFS gives an SNRFS of 70,
        /// and a largest spur at -85 dBc gives an SFDR of 85.
        /// </summary>
        public double SNRFS { get { return -TotalNoiseAmplitudeDBFS; } }
        public double SFDR { get { return -LargestSpurAmplitudeDBc; } }
        public double SINAD { get { return -InconstantErrorDBc; } }
        /// <summary>
        /// Effective bits from SINAD: 74 dB gives (74 - 1.76) / 6.02 = 12.0 bits.
        /// </summary>
        public double ENOB { get { return (SINAD - 1.76) / 6.02; } }
        public double SNR { get { return -TotalNoiseAmplitudeDBc; } }
        /// <summary>
        /// THD is held raw by EBAnalyzer and converted to full-scale or carrier-relative decibels
        /// on each read.
        /// </summary>
        public double THDdBFS { get { return ConvertRawAmplitudeToDBFS(EBAnalyzer.THD); } }
        public double THDdBc { get { return ConvertRawAmplitudeToDBc(EBAnalyzer.THD); } }
    }
}
