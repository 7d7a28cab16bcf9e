/*
 * Base class for a single FFT analysis. It fetches the amplitude spectrum from the subclass on
 * first use, caches it together with derived totals, and converts between frequencies and bin
 * indices. The strategy objects passed to the constructor are stored for subclasses, which
 * implement the abstract hooks. When the symmetry is InZeroToSampleRate, the halves of the raw
 * spectrum are swapped on fetch so that bin 0 sits at minus half the sample rate. The frequency
 * and bin conversions shift by half the sample rate to match. The generic parameter is the
 * concrete subclass itself.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FFTAnalysis.Singletons;

namespace FFTAnalysis
{
    public abstract class CoreFFTAnalysis<T> : IFFTAnalysisWrapper where T : CoreFFTAnalysis<T>
    {
        private ISpur[] _spurs { get; set; }
        private List<double> _amplitudeSpectrum { get; set; }
        private IEnumerable<int> _spectrumIterator { get; set; }
        /// <summary>
        /// Both _spectrumLength and _totalAmplitude use 0.0 to mean "not yet computed", so a true
        /// result of zero is computed again on every read.
        /// </summary>
        private double _spectrumLength { get; set; }
        private double _totalAmplitude { get; set; }
        private Spur _dcSpur { get; set; }

        public abstract double CalculateSpurAmplitude(ISpur spur);
        public abstract void CalculateSpurAmplitudeCone(ISpur spur, out int leftBin, out int rightBin);
        public abstract void CalculateSpurAmplitudeCone(int centerBin, out int leftBin, out int rightBin);

        public bool IsComplex { get; }
        public virtual bool IsHalfSpectrum { get; }
        public virtual bool IsComplexToReal { get; }
        public Symmetries SpectrumSymmetry { get; }
        public double SampleRate { get; }
        public double FullScaleAmplitude { get; }
        protected IFrequencyTransformer FrequencyTransformer { get; set; }
        protected IAmplitudeSpectrumProvider<T> AmplitudeSpectrumProvider { get; }
        protected ISpectrumIteratorProvider<T> SpectrumIteratorProvider { get; }
        protected ISpurAmplitudeCalc<T> SpurAmplitudeCalc { get; }

        public CoreFFTAnalysis(IFrequencyTransformer frequencyTransformer
            , IAmplitudeSpectrumProvider<T> amplitudeSpectrumProvider
            , ISpectrumIteratorProvider<T> spectrumIteratorProvider
            , ISpurAmplitudeCalc<T> spurAmplitudeCalculator
            , double fullScaleAmplitude
            , double sampleRate
            , bool isSampleDataComplex
            , bool isComplexToReal
            , Symmetries spectrumSymmetry)
        {
            this.FrequencyTransformer = frequencyTransformer;
            this.AmplitudeSpectrumProvider = amplitudeSpectrumProvider;
            this.SpectrumIteratorProvider = spectrumIteratorProvider;
            this.SpurAmplitudeCalc = spurAmplitudeCalculator;
            this.SampleRate = sampleRate;
            this.IsComplex = isSampleDataComplex;
            this.IsComplexToReal = isComplexToReal;
            this.IsHalfSpectrum = !isSampleDataComplex;
            this.FullScaleAmplitude = fullScaleAmplitude;
            // Real input always gives a half spectrum, so in that case the symmetry argument is
            // ignored and forced to SymmetricAboutNyquist.
            this.SpectrumSymmetry = IsHalfSpectrum ? Symmetries.SymmetricAboutNyquist : spectrumSymmetry;
        }

        public double TransformFrequency(double frequency)
        {
            return Alias(FrequencyTransformer.Transform(frequency));
        }

        /// <summary>
        /// Folds a frequency into the range the spectrum shows. With Fs = 100, an input of 130
        /// becomes 30. An input of 70 becomes 30 for a half spectrum, -30 for InZeroToSampleRate,
        /// and stays 70 otherwise. An input of -20 becomes 80 and then 20 for a half spectrum.
        /// </summary>
        public double Alias(double frequency)
        {
            // frequencies / should be positive
            while (frequency < 0.0)
                frequency += SampleRate;
            
            // should be within Fs
            while (frequency > SampleRate)
                frequency -= SampleRate;

            // frequencies / should be between x and x + 0.50*Fs
            if (frequency >= SampleRate / 2.0)
            {
                if (IsHalfSpectrum)
                    frequency = SampleRate - frequency;
                else if (Symmetries.InZeroToSampleRate == SpectrumSymmetry)
                {
                    frequency = frequency - SampleRate;
                }
            }

            return frequency;
        }

        public int FrequencyToBinLocation(double frequency)
        {
            // Shifts the frequency by half the sample rate so that -Fs/2 lands on bin 0 of the
            // swapped spectrum: with length 1000 and Fs 100, a frequency of -30 becomes 20, which
            // is bin 200.
            if (Symmetries.InZeroToSampleRate == this.SpectrumSymmetry)
                frequency += SampleRate / 2.0;
            return SpectralAnalysis.FrequencyToBinLocation(
                AmplitudeSpectrumLength,
                frequency,
                SampleRate);
        }

        public double BinLocationToFrequency(int binLocation)
        {
            double result = SpectralAnalysis.BinLocationToFrequency(
                AmplitudeSpectrumLength,
                binLocation,
                SampleRate);
            // Undoes the shift applied in FrequencyToBinLocation, so that bins below the midpoint
            // map to negative frequencies.
            if (Symmetries.InZeroToSampleRate == this.SpectrumSymmetry)
                result -= SampleRate / 2.0;
            return result;
        }

        public double ConvertRawAmplitudeToDBFS(double rawAmplitude)
        {
            return SpectralAnalysis.dB(rawAmplitude / FullScaleAmplitude);
        }

        public double BinWidth
        {
            get
            {
                // The half-rate shift cancels in the difference, so this equals Fs divided by the
                // spectrum length; reading it fetches the spectrum if it is not cached yet.
                return BinLocationToFrequency(2) - BinLocationToFrequency(1);
            }
        }

        public double DCFrequency
        {
            get
            {
                // DC is the place where 0 Hz lands after the frequency transformer and the
                // aliasing.
                return TransformFrequency(0.0);
            }
        }

        public int DCBin
        {
            get
            {
                return FrequencyToBinLocation(DCFrequency);
            }
        }

        public double[] PerformanceIntensiveAmplitudeSpectrumClone
        {
            get
            {
                if (null == _amplitudeSpectrum)
                    _amplitudeSpectrum = new List<double>(GetAmplitudeSpectrum());
                // Returns a fresh array so a caller can change it, for example by zeroing bins,
                // without touching the cached spectrum.
                double[] result = new double[_amplitudeSpectrum.Count];
                _amplitudeSpectrum.CopyTo(result);
                return result;
            }
        }

        public ReadOnlyCollection<double> OriginalAmplitudeSpectrumDoNotMutate
        {
            get
            {
                if (null == _amplitudeSpectrum)
                    _amplitudeSpectrum = new List<double>(GetAmplitudeSpectrum());
                // A read-only view over the cached list, with no copy made; the caller must not
                // cast it back to change it.
                return _amplitudeSpectrum.AsReadOnly();
            }
        }

        public int AmplitudeSpectrumLength
        {
            get
            {
                if (null == _amplitudeSpectrum)
                    this._amplitudeSpectrum = new List<double>(GetAmplitudeSpectrum());
                return this._amplitudeSpectrum.Count;
            }
        }

        public double GetBinValue(int index)
        {
            if (null == _amplitudeSpectrum)
                _amplitudeSpectrum = new List<double>(GetAmplitudeSpectrum());
            // The index is not wrapped, so an index outside the list makes the List indexer throw.
            return _amplitudeSpectrum[index];
        }

        protected abstract double[] _getAmplitudeSpectrum();
        protected double[] GetAmplitudeSpectrum()
        {
            double[] result = _getAmplitudeSpectrum();
            // Swaps the two halves: with length 8, bins 4 through 7 move to 0 through 3 and bins 0
            // through 3 move to 4 through 7.
            if (Symmetries.InZeroToSampleRate == this.SpectrumSymmetry)
            {
                int length = result.Length / 2;
                double temp = 0.0;
                for (int i = 0; i < length; ++i)
                {
                    temp = result[i];
                    result[i] = result[i + length];
                    result[i + length] = temp;
                }
            }
            return result;
        }

        protected abstract IEnumerable<int> GetSpectrumIterator();
        public IEnumerable<int> SpectrumIterator
        {
            get
            {
                // The iterator is obtained once and kept, so later changes to the provider's
                // inputs are not picked up.
                if (null == _spectrumIterator)
                    _spectrumIterator = GetSpectrumIterator();
                return _spectrumIterator;
            }
        }

        protected abstract double GetSpectralLengthInHertz();
        public double SpectralLengthInHertz
        {
            get
            {
                if (0.0 == _spectrumLength)
                    _spectrumLength = GetSpectralLengthInHertz();
                return _spectrumLength;
            }
        }

        public double TotalAmplitude
        {
            get
            {
                if (0.0 == _totalAmplitude)
                {
                    // Sums only the bins that the spectrum iterator yields, not the whole array.
                    foreach (int bin in SpectrumIterator)
                        _totalAmplitude += GetBinValue(bin);
                }
                return _totalAmplitude;
            }
        }

        public double DCAmplitudeRaw
        {
            get
            {
                return DCSpur.AmplitudeRaw;
            }
        }

        public Spur DCSpur
        {
            get
            {
                // Built on first read; the Spur constructor calls the abstract
                // CalculateSpurAmplitude, so the subclass must be ready to answer that call.
                if (null == _dcSpur)
                    _dcSpur = new Spur(this, DCFrequency, "Core DC Spur", SpurTypes.None);
                return _dcSpur;
            }
        }
    }
}
