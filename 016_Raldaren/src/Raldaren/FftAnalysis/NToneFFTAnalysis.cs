/*
 * Generic base for analyses with several known tones, which splits its figures among three helper
 * analyzers built in the constructor. The exclude-bands analyzer supplies the spur lists, carrier
 * amplitude, worst other spur and THD. The carrier-wave analyzer supplies the largest spur and
 * inconstant error. The noise analyzer supplies the noise floor, total noise, density and spur
 * amplitudes. Raw results become dBc through the carrier-wave analyzer or dBFS through the base,
 * and SNR, SNRFS, SFDR, SINAD and ENOB are negations or rescalings of those. T must be the
 * concrete subclass itself, or every `this as T` yields null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Raldaren.FftAnalysis
{
    public abstract class NToneFFTAnalysis<T> :
        CoreFFTAnalysis<T>,
        IHasSpurs,
        IHasKnownCarrierWave,
        IHasNoiseConcept
        where T : NToneFFTAnalysis<T>
    {
        public double[] UntransformedFundamentalTones
        {
            get
            {
                // Throws when no tones have been stored; otherwise it returns a copy, so a caller
                // writing into the result leaves the stored array unchanged.
                return this.untransformedFundamentalTones == null
                    ? 
                        throw new Exception("Getter was called on Untransformed Fundamental Tones without assigning a value first.")
                    : 
                        this.untransformedFundamentalTones.Clone() as double[];
            }
        }

        /// <summary>
        /// Set in the constructor from the tone provider; the protected setter lets subclasses
        /// replace it.
        /// </summary>
        protected double[] untransformedFundamentalTones { get; set; }

        #region Analyzer Properties

        private HasExcludeBandsAnalyzer<T> EBAnalyzer { get; set; }
        private HasKnownCarrierWaveAnalyzer<T> CWAnalyzer { get; set; }
        private HasNoiseConceptAnalyzer<T> NoiseAnalyzer { get; set; }

        #endregion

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
            Symmetries spectrumSymmetry) :
            base(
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
            // This runs before any analyzer is assigned. The tone provider must therefore not read
            // members that delegate to EBAnalyzer, CWAnalyzer or NoiseAnalyzer, such as Spurs or
            // CalculateSpurAmplitude, because those are still null here and would throw.
            this.untransformedFundamentalTones = fundamentalTonesProvider.GetFundamentalTones(this as T);

            this.EBAnalyzer = new HasExcludeBandsAnalyzer<T>(
                this as T,
                spurProvider,
                carrierWaveAmplitudeCalc,
                thdCalc);

            this.CWAnalyzer = new HasKnownCarrierWaveAnalyzer<T>(
                this as T,
                largestSpurAmplitudeCalc,
                inconstantErrorCalc);

            this.NoiseAnalyzer = new HasNoiseConceptAnalyzer<T>(
                this as T,
                noiseFloorCalc);
        }

        /// <summary>
        /// The carrier-wave analyzer owns the dBc conversion, and every dBc property below goes
        /// through this method.
        /// </summary>
        public double ConvertRawAmplitudeToDBc(double rawAmplitude)
        {
            return this.CWAnalyzer.ConvertRawAmplitudeToDBc(rawAmplitude);
        }

        public double GetNoiseFloorAtBin(uint binLocation)
        {
            return this.NoiseAnalyzer.GetNoiseFloorAtBin(binLocation);
        }

        public double CarrierWaveAmplitudeRaw { get { return this.EBAnalyzer.CarrierWaveAmplitudeRaw; } }
        public double CarrierWaveAmplitudeDBFS { get { return this.ConvertRawAmplitudeToDBFS(this.CarrierWaveAmplitudeRaw); } }

        public ISpur[] SpursWithoutAmplitudes { get { return this.EBAnalyzer.SpursWithoutAmplitudes; } }

        public ISpur[] Spurs { get { return this.EBAnalyzer.Spurs; } }

        public ISpur[] Fundamentals { get { return this.EBAnalyzer.Fundamentals; } }

        public double TotalNoiseAmplitudeRaw { get { return this.NoiseAnalyzer.TotalNoiseAmplitudeRaw; } }
        public double TotalNoiseAmplitudeDBc { get { return this.ConvertRawAmplitudeToDBc(this.TotalNoiseAmplitudeRaw); } }
        public double TotalNoiseAmplitudeDBFS { get { return this.ConvertRawAmplitudeToDBFS(this.TotalNoiseAmplitudeRaw); } }

        /// <summary>
        /// The average per-bin noise is the floor reported at bin 0.
        /// </summary>
        public double AvgBinNoise { get { return this.GetNoiseFloorAtBin(0); } }
        public double NoiseSpectralDensity { get { return this.NoiseAnalyzer.NoiseSpectralDensity; } }
        public double NSD { get { return this.NoiseSpectralDensity; } }

        /// <summary>
        /// LargestSpurAmplitudeRaw and LargestSpurAmplitudeDBc read this property again on each
        /// access.
        /// </summary>
        public Spur LargestSpur { get { return this.CWAnalyzer.LargestSpur; } }
        public double LargestSpurAmplitudeRaw { get { return this.LargestSpur.AmplitudeRaw; } }
        public double LargestSpurAmplitudeDBc { get { return this.ConvertRawAmplitudeToDBc(this.LargestSpurAmplitudeRaw); } }
        public Spur WorstOther { get { return this.EBAnalyzer.WorstOther; } }
        public double WorstOtherAmplitudeDBc { get { return this.ConvertRawAmplitudeToDBc(this.WorstOther.AmplitudeRaw); } }

        public double InconstantErrorRaw { get { return this.CWAnalyzer.InconstantErrorRaw; } }
        public double InconstantErrorDBc { get { return this.ConvertRawAmplitudeToDBc(this.InconstantErrorRaw); } }

        /// <summary>
        /// Each headline figure is a negated dB level. For example, total noise at -74 dBFS gives
        /// an SNRFS of 74, a largest spur at -85 dBc gives an SFDR of 85, and an inconstant error
        /// at -62 dBc gives a SINAD of 62.
        /// </summary>
        public double SNRFS { get { return -this.TotalNoiseAmplitudeDBFS; } }
        public double SFDR { get { return -this.LargestSpurAmplitudeDBc; } }
        public double SINAD { get { return -this.InconstantErrorDBc; } }
        /// <summary>
        /// Example: a SINAD of 62 gives (62 - 1.76) / 6.02 ≈ 10.0 bits.
        /// </summary>
        public double ENOB { get { return (this.SINAD - 1.76) / 6.02; } }
        /// <summary>
        /// SNR is measured against the carrier and SNRFS against full scale, and both come from the
        /// same raw noise total.
        /// </summary>
        public double SNR { get { return -this.TotalNoiseAmplitudeDBc; } }

        /// <summary>
        /// The same raw THD value from the exclude-bands analyzer, expressed against full scale
        /// here and against the carrier on the next line.
        /// </summary>
        public double THDdBFS { get { return this.ConvertRawAmplitudeToDBFS(this.EBAnalyzer.THD); } }
        public double THDdBc { get { return this.ConvertRawAmplitudeToDBc(this.EBAnalyzer.THD); } }

        /// <summary>
        /// Both the iterator and the spectral length come from the base's provider, which is called
        /// with this object as T.
        /// </summary>
        protected override IEnumerable<int> GetSpectrumIterator()
        {
            return this.SpectrumIteratorProvider.GetSpectrumIterator(this as T);
        }

        protected override double GetSpectralLengthInHertz()
        {
            return this.SpectrumIteratorProvider.GetSpectralLengthInHertz(this as T);
        }

        /// <summary>
        /// The noise analyzer computes spur amplitudes, while the cone bounds in the next method
        /// come from the base's spur amplitude calc.
        /// </summary>
        public override double CalculateSpurAmplitude(ISpur spur)
        {
            return this.NoiseAnalyzer.CalculateSpurAmplitude(spur);
        }

        public override void CalculateSpurAmplitudeCone(ISpur spur, out int leftBin, out int rightBin)
        {
            this.SpurAmplitudeCalc.AmplitudeCone(this as T, spur, out leftBin, out rightBin);
        }
    }
}
