using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using DortaTor.Csa.Analysis.Enumerations;
using DortaTor.Csa.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;

namespace DortaTor.Csa.Analysis
{
	/// <summary>
	/// Add compensation for a frequency mix through an DDC. Adds the known frequency tone (full scale or calculated metadata fundamental) and its non-compensated image.
	/// The output frequency band appears similar to a second Nyquist zone, e.g. the Nyquist zone spans from DC to 3*fs/4 instead of 0.5*fs.
	/// Reference: Digital Down Converters: What They Are, Why They Are Used, and What They Can Give You
	/// </summary>
	public class DDCFreqBandCalc : FrequencyBandCalculator
	{
		private bool isNcoEnabled;
		private double adcClockFrequency;
		private double ncoFrequency;
		private int chipDecimationRatio;
		private bool isComplexToReal;

		public DDCFreqBandCalc()
			: base("Digital Down Converter Frequency Calculator", "DDCFreqBandCalc", "Accounts for frequency shifts in the FFT analysis due to digital down converters.")
		{
			init();
		}

		public DDCFreqBandCalc(XmlElement elem)
			: base(elem)
		{
			init();
		}

		public int ChipDecimationRatio
		{
			get { return chipDecimationRatio; }
			set { chipDecimationRatio = value; }
		}

		public override ISettingsControlBase SettingsControl
		{
			get { return null; }
		}

		public bool IsNcoEnabled
		{
			get { return isNcoEnabled; }
			set { isNcoEnabled = value; }
		}

		public bool IsComplexToReal
		{
			get { return isComplexToReal; }
			set { isComplexToReal = value; }
		}

		public double AdcClockFrequency
		{
			get { return adcClockFrequency; }
			set { adcClockFrequency = value; }
		}

		public double NcoFrequency
		{
			get { return ncoFrequency; }
			set { ncoFrequency = value; }
		}

		/// <summary>
		/// Adjusts the found frequency of a frequency band to match supplied value.
		/// </summary>
		/// <param name="mixedFrequency">Frequency of the tone.</param>
		/// <param name="fs">Sample rate.</param>
		/// <param name="complex">True for dual-channel data.</param>
		/// <returns>The calculated frequency.</returns>
		public override double AdjustFoundFrequency(double mixedFrequency, double fs, bool complex)
		{
			int harmonicMultiplier = 1;
			// Undoes the NCO shift and the fs/4 complex-to-real shift. Each term is zero when its
			// stage is off.
			double preMixingFrequency = (isNcoEnabled) ? ncoFrequency : 0;
			double postMixingFrequency = (isComplexToReal) ? fs / 4.0 : 0;

			return CalculateTunedFreq(mixedFrequency, fs, -preMixingFrequency, -postMixingFrequency, harmonicMultiplier);
		}

		/// <summary>
		/// Calculate the actual FFT frequency of a mixed tone (interpreted as a multiple of the sample rate).
		/// Add pointers to any generated bands (like a second Nyquist zone) to internal list.
		/// </summary>
		public override IEnumerable<FrequencyBand> ConfigureBand(FrequencyBand inputBand, double fs, bool complex)
		{
			List<FrequencyBand> ret = new List<FrequencyBand>(2);

			double fsMHz = fs / Constants.Mega;
			double harmOfClockMHz = fsMHz / 4.0;
			// Reduces the NCO frequency (Hz) into [0, fs) before converting to MHz. Example: NCO 1
			// GHz with fs 750 MHz gives 250 MHz.
			double postMixMHz = (ncoFrequency - Math.Floor(ncoFrequency / fs) * fs) / Constants.Mega;
			double inputFrequency = Convert.ToDouble(inputBand.Frequency);

			// Fund or expected harmonic component (above the pre-mixer filter, reduced by the pre-decimation filter)
			double inputComponent = inputFrequency;

			// Hidden fund or harmonic component (below the pre-mixer filter)
			double hiddenComponent = -inputFrequency;

			double postMixedPrimaryFrequency = inputComponent;
			double postMixedHiddenFrequency = hiddenComponent;

			if (isNcoEnabled)
			{
				postMixedPrimaryFrequency -= postMixMHz;
				postMixedHiddenFrequency -= postMixMHz;
			}

			if (isComplexToReal)
			{
				postMixedPrimaryFrequency += harmOfClockMHz;
				postMixedHiddenFrequency += harmOfClockMHz;
			}

			postMixedPrimaryFrequency = ComplexAlias(postMixedPrimaryFrequency, fsMHz);
			postMixedHiddenFrequency = ComplexAlias(postMixedHiddenFrequency, fsMHz);

			postMixedPrimaryFrequency = MoveFrequencyForAnalysis(postMixedPrimaryFrequency, fsMHz, complex);
			postMixedHiddenFrequency = MoveFrequencyForAnalysis(postMixedHiddenFrequency, fsMHz, complex);

			ret.Add(new FrequencyBand(inputBand.Name, inputBand.Symbol, postMixedPrimaryFrequency.ToString(), inputBand.SingleSideBand, inputBand.SingleSideBandUnits, inputBand.Calc, inputBand.Power, inputBand.Method, inputBand.Variable));
			// The image is added only when it lands at a distinct frequency. An image band never
			// becomes Reference, so only one reference exists.
			if (Math.Abs(postMixedPrimaryFrequency - postMixedHiddenFrequency) > 1.0E-12)
				ret.Add(new FrequencyBand(inputBand.Name + " (Image)", inputBand.Symbol + " (I)", postMixedHiddenFrequency.ToString(), inputBand.SingleSideBand, inputBand.SingleSideBandUnits, (inputBand.Calc == PowerCalculationMode.Reference) ? PowerCalculationMode.SpurExclude : inputBand.Calc, inputBand.Power, inputBand.Method, inputBand.Variable));

			return ret;
		}

		/// <summary>
		/// Each setting is changed only when its metadata key is present. Otherwise the existing
		/// values, defaults included, are kept.
		/// </summary>
		public override void SetParametersFromMetaData(IDataMetaInformation dmi)
		{
			bool boolVal;
			if (dmi.TryGetMetaInfo("IsComplexToRealConversionEnabled", out boolVal))
				IsComplexToReal = boolVal;
			double doubleVal;
			if (dmi.TryGetMetaInfo("NcoFrequency", out doubleVal))
				NcoFrequency = doubleVal;
			if (dmi.TryGetMetaInfo("IsDDCOn", out boolVal))
				IsNcoEnabled = boolVal;
		}

		private double CalculateTunedFreq(double fin, double fs, double preMix, double postMix, int nthHarmonic)
		{
			double tunedFreq = (fin * nthHarmonic) - preMix + postMix;
			tunedFreq = ComplexAlias(tunedFreq, fs);
			return tunedFreq;
		}

		/// <summary>
		/// Wraps f into [0, fs). Example: fs=100 with f=-30 gives 70, and f=250 gives 50.
		/// </summary>
		private double ComplexAlias(double f, double fs)
		{
			if (f < 0.0)
			{
				// The int cast truncates toward zero, so one more fs is added for non-exact
				// negatives. Example: -130 gives -130 - 100*(-1-1) = 70.
				f -= fs * (((int)(f / fs)) - ((f % fs != 0.0) ? 1 : 0));
			}
			// If f >= fs, then wrap back into the first Nyquist Zone to account for real value to complex value
			if (f >= fs)
			{
				f -= fs * (int)(f / fs);
			}

			return f;
		}

		/// <summary>
		/// Complex data is shown in [-fs/2, fs/2). Real data folds above fs/2 back down, e.g. 70
		/// with fs=100 becomes 30.
		/// </summary>
		private double MoveFrequencyForAnalysis(double f, double fs, bool complex)
		{
			if (complex)
			{
				if (f >= (fs / 2.0))
					f -= fs;
			}
			else if (f > (fs / 2.0))
				f = (fs - f);
			return f;
		}

		/// <summary>
		/// Both constructors, including the XML one, reset these values, so anything loaded by
		/// base(elem) does not survive for these fields.
		/// </summary>
		private void init()
		{
			adcClockFrequency = 3.0E+9;
			isNcoEnabled = true;
			ncoFrequency = 1.0E+9;
			chipDecimationRatio = 2;
		}
	}
}
