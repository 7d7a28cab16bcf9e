using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DortaTor.Analysis.Fft {
	/// <summary>
	/// Principal data carrier in the FFT Analysis module.
	/// </summary>
	public abstract class CoreFFTAnalysis<T> : IFFTAnalysisWrapper where T : CoreFFTAnalysis<T> {
		#region constructor

		private List<Warning> _warnings;

		protected bool _isComplex;

		public bool IsComplex { get { return _isComplex; } }
		public virtual bool IsHalfSpectrum { get { return IsComplex == false; } }
		public virtual bool IsComplexToReal { get; private set; }

		public Symmetries SpectrumSymmetry { get; private set; }

		public double SampleRate { get; private set; }
		public double FullScaleAmplitude { get; private set; }

		protected IFrequencyTransformer FrequencyTransformer { get; set; }
		protected IAmplitudeSpectrumProvider AmplitudeSpectrumProvider { get; private set; }
		protected ISpectrumIteratorProvider<T> SpectrumIteratorProvider { get; private set; }
		protected ISpurAmplitudeCalc<T> SpurAmplitudeCalc { get; private set; }

		public CoreFFTAnalysis(IFrequencyTransformer frequencyTransformer, IAmplitudeSpectrumProvider amplitudeSpectrumProvider, ISpectrumIteratorProvider<T> spectrumIteratorProvider, ISpurAmplitudeCalc<T> spurAmplitudeCalculator, double fullScaleAmplitude, double sampleRate, bool isSampleDataComplex, bool isComplexToReal, Symmetries spectrumSymmetry) {
			FrequencyTransformer = frequencyTransformer;
			AmplitudeSpectrumProvider = amplitudeSpectrumProvider;
			SpectrumIteratorProvider = spectrumIteratorProvider;
			SpurAmplitudeCalc = spurAmplitudeCalculator;

			SampleRate = sampleRate;
			_isComplex = isSampleDataComplex;
			IsComplexToReal = isComplexToReal;
			FullScaleAmplitude = fullScaleAmplitude;
			SpectrumSymmetry = spectrumSymmetry;
			_warnings = new List<Warning>();
		}
		#endregion /* constructor */

		/// <summary>
		/// Maps through the transformer, then folds the result into the spectrum's valid frequency
		/// range.
		/// </summary>
		public double TransformFrequency(double frequency) {
			return Alias(FrequencyTransformer.Transform(frequency));
		}
		public double InverseTransform(double frequency) {
			return FrequencyTransformer.InverseTransform(frequency);
		}

		/// <summary>
		/// Wraps into [0, SampleRate] first. Because the loop uses "&gt;", exactly SampleRate stays
		/// as it is and is mirrored to 0 below. For example, with fs = 100 and a half spectrum, 130
		/// becomes 30, and 70 becomes 30.
		/// </summary>
		public double Alias(double frequency) {
			//Put the frequency in the valid range
			while (frequency < 0) {
				frequency += SampleRate;
			}
			while (frequency > SampleRate) {
				frequency -= SampleRate;
			}
			//Next, make sure the frequency is aliased for our data type
			if (frequency >= SampleRate / 2) {
				// In a SymmetricAboutDC layout the upper half is shown as negative frequencies, so 70 at
				// fs = 100 becomes -30.
				if (IsHalfSpectrum) {
					//Mirror the reading for the upper half of the spectrum
					frequency = SampleRate - frequency;
				} else if (Symmetries.SymmetricAboutDC == SpectrumSymmetry) {
					frequency -= SampleRate;
				}
			}
			return frequency;

		}
		/// <summary>
		/// In a SymmetricAboutDC layout bin 0 holds -fs/2, so the frequency is shifted up by fs/2 before
		/// the lookup. BinLocationToFrequency undoes this shift.
		/// </summary>
		public int FrequencyToBinLocation(double frequency) {
			if (Symmetries.SymmetricAboutDC == SpectrumSymmetry) {
				frequency += SampleRate / 2;
			}
			return SpectralAnalysis.FrequencyToBinLocation(AmplitudeSpectrumLength, frequency, SampleRate);
		}
		public double BinLocationToFrequency(int binLocation) {
			double retVal = SpectralAnalysis.BinLocationToFrequency(AmplitudeSpectrumLength, binLocation, SampleRate);
			if (Symmetries.SymmetricAboutDC == SpectrumSymmetry) {
				retVal -= (SampleRate / 2);
			}
			return retVal;
		}
		/// <summary>
		/// Divides by FullScaleAmplitude twice because the spectrum holds squared magnitudes
		/// (power), so full scale corresponds to FullScaleAmplitude squared.
		/// </summary>
		public double ConvertRawAmplitudeToDBFS(double rawAmplitude) {
			return SpectralAnalysis.dB((rawAmplitude / FullScaleAmplitude) / FullScaleAmplitude);
		}

		/// <summary>
		/// Windows are scaled for noise power unless CG scaling is asked for; a CG-scaled window
		/// raises all summed power by its equivalent noise bandwidth, which this takes back out.
		/// </summary>
		public double WindowScaleCompensation {
			get {
				IWindowingRoutine window = AmplitudeSpectrumProvider.WindowingRoutine;
				return (window != null && AmplitudeSpectrumProvider.UseCgScale) ? window.EquivalentNoiseBandwidth : 1.0;
			}
		}

		#region IFFTAnalysisWrapper
		#region cache
		private ISpur[] _spurs { get; set; }
		#endregion /* cache */
		#endregion /* IFFTAnalysisWrapper */

		public abstract double CalculateSpurAmplitude(ISpur spur);
		public abstract void CalculateSpurAmplitudeCone(ISpur spur, out int leftBin, out int rightBin);

		#region FFTAnalysisWrapper
		#region Public / Non-Cached Accessors
		/// <summary>
		/// Frequency width (in Hz) of a single bin
		/// </summary>
		public double BinWidth {
			get {
				// Uses bins 1 and 2 rather than 0 and 1, so no zero-bin special case is needed.
				// The SymmetricAboutDC offset cancels in the difference.
				return BinLocationToFrequency(2) - BinLocationToFrequency(1);
			}
		}

		/// <summary>
		/// Frequency (in Hz) of the DC term. Takes into account interpretation of complex complex spectrum with lower half of spectrum represeting negative frequencies and upper representing positive frequencies
		/// </summary>
		public double DCFrequency { get { return TransformFrequency(0); } }

		/// <summary>
		/// Bin location of the DC frequency component
		/// </summary>
		public int DCBin { get { return FrequencyToBinLocation(DCFrequency); } }

		/// <summary>
		/// Amplitude of the DC frequency component; equivalent to a constant offset in time-domain sampled waveform
		/// </summary>
		public double DCAmplitudeRaw
		{
			get
			{
				return DCSpur.AmplitudeRaw;
			}
		}

        /// <summary>
        /// Built lazily on first access and then kept. Building it calls back into this instance to
        /// compute the spur amplitude.
        /// </summary>
        public Spur DCSpur {
			get {
				if (_dcSpur == null) {
					_dcSpur = new Spur(this, DCFrequency, "Core DC Spur", SpurTypes.DC);
				}
				return _dcSpur;
			}
		}
		private Spur _dcSpur { get; set; }

		/// <summary>
		/// This returns a new array with the amplitude spectrum, which is a double[].  Updating its results may or may not update this instance of
		/// fft results, so methods typically use the read accessors.
		/// </summary>
		public double[] PerformanceIntensiveAmplitudeSpectrumClone {
			get {
				double[] localclone = new double[AmplitudeSpectrumLength];
				this.OriginalAmplitudeSpectrumDoNotMutate.CopyTo(localclone, 0);
				return localclone;
			}
		}
		public ReadOnlyCollection<double> OriginalAmplitudeSpectrumDoNotMutate {
			get {
				// Copies the provider's array on every access. Costs O(n) per call, so loops
				// should use GetBinValue instead.
				return new List<double>(AmplitudeSpectrumProvider.GetAmplitudeSpectrum(this)).AsReadOnly();
			}
		}

		public double[] PerformanceIntensivePhaseSpectrumClone {
			get {
				double[] localclone = new double[AmplitudeSpectrumLength];
				OriginalPhaseSpectrumDoNotMutate.CopyTo(localclone, 0);
				return localclone;
			}
		}
		public ReadOnlyCollection<double> OriginalPhaseSpectrumDoNotMutate {
			get {
				IPhaseSpectrumProvider ipsp = AmplitudeSpectrumProvider as IPhaseSpectrumProvider;
				if (ipsp != null) {
					return new List<double>(ipsp.GetPhaseSpectrum(this)).AsReadOnly();
				}
				// Returns an empty collection, not null, when the provider has no phase data.
				// PerformanceIntensivePhaseSpectrumClone then returns all zeros.
				return new List<double>().AsReadOnly();
			}
		}

		/// <summary>
		/// This returns the result of the amplitudeSpectrumProvider object, which may or may not cache a copy of it.
		/// It should not be null, as everything uses this base class.
		/// You should therefore not modify (mutate) this array.
		/// </summary>
		public double[] AmplitudeSpectrum { get { return AmplitudeSpectrumProvider.GetAmplitudeSpectrum(this); } }

		public int AmplitudeSpectrumLength { get { return AmplitudeSpectrumProvider.GetAmplitudeSpectrum(this).Length; } }

		public double GetBinValue(int index) {
			return AmplitudeSpectrumProvider.GetAmplitudeSpectrum(this)[index];
		}

		private IEnumerable<int> _spectrumIterator { get; set; }
		/// <summary>
		/// Built once and reused. The sequence comes from the subclass and could be lazily
		/// evaluated on each enumeration.
		/// </summary>
		public IEnumerable<int> SpectrumIterator {
			get {
				if (_spectrumIterator == null) {
					_spectrumIterator = GetSpectrumIterator();
				}
				return _spectrumIterator;
			}
		}

		protected abstract IEnumerable<int> GetSpectrumIterator();

		public double SpectralLengthInHertz {
			get {
				// A computed length of zero is treated as not cached and is computed again.
				if (0 == _spectrumLength) {
					_spectrumLength = GetSpectralLengthInHertz();
				}
				return _spectrumLength;
			}
		}
		private double _spectrumLength { get; set; }

		protected abstract double GetSpectralLengthInHertz();

		/// <summary>
		/// Returns the sum of the elements of the amplitude spectrum.
		/// </summary>
		public double TotalAmplitude {
			get {
				// Accumulates into the cached field, so a sum of zero is re-summed on every read.
				// Later changes to the spectrum are not reflected.
				if (0 == _totalAmplitude) {
					foreach (int bin in SpectrumIterator) {
						_totalAmplitude += GetBinValue(bin);
					}
				}
				return _totalAmplitude;
			}
		}
		private double _totalAmplitude { get; set; }


		/// <summary>
		/// Adds the given warning to the internal warning list, unless one of the same type and
		/// message is already there.
		/// </summary>
		/// <param name="warning"></param>
		public void Warn(Warning warning) {
			if (!_warnings.Exists(w => w.Type == warning.Type && w.Message == warning.Message)) {
				_warnings.Add(warning);
			}
		}

		/// <summary>
		/// A read-only collection of warnings that were produced during the build process.
		/// </summary>
		public ReadOnlyCollection<Warning> Warnings {
			get {
				return _warnings.AsReadOnly();
			}
		}
		#endregion /* Public Accessors */
		#endregion /* FFTAnalysisWrapper */
	}
}
