using System;
using DortaTor.Csa.Analysis.Enumerations;

namespace DortaTor.Csa.Analysis
{
	/// <summary>
	/// A band of the spectrum to analyze: where it lies (a frequency expression in MHz, or found by
	/// power), how wide it is on each side, and how its power enters the results. Analysis fills
	/// in its bins and levels.
	/// </summary>
	public class FrequencyBand : ICloneable
	{
		public FrequencyBand(string name, string symbol, string frequency, string singleSideBand, FrequencyBandUnits singleSideBandUnits,
		                     PowerCalculationMode calc, string power, LocateMethod method, string variable)
		{
			Name = name;
			Symbol = symbol;
			Frequency = frequency;
			SingleSideBand = singleSideBand;
			SingleSideBandUnits = singleSideBandUnits;
			Calc = calc;
			Power = power;
			Method = method;
			Variable = variable;
		}

		public string Name { get; set; }

		public string Symbol { get; set; }

		/// <summary>
		/// Frequency expression in MHz; it may use fs and the variables of the bands before it.
		/// </summary>
		public string Frequency { get; set; }

		/// <summary>
		/// Width on each side of the frequency, an expression in SingleSideBandUnits.
		/// </summary>
		public string SingleSideBand { get; set; }

		public FrequencyBandUnits SingleSideBandUnits { get; set; }

		public PowerCalculationMode Calc { get; set; }

		/// <summary>
		/// Power expression of a Custom band.
		/// </summary>
		public string Power { get; set; }

		public LocateMethod Method { get; set; }

		/// <summary>
		/// Name under which the band's frequency (MHz), and then its power, is given to later expressions.
		/// </summary>
		public string Variable { get; set; }

		/// <summary>
		/// Whether the band calculator adjusts the frequency found for this band.
		/// </summary>
		public bool DoAdjustFoundFrequency { get; set; }

		/// <summary>
		/// Whether the band is kept as it is instead of being configured by the band calculator.
		/// </summary>
		public bool IsExcludedFromFreqCalc { get; set; }

		public bool ShowResult { get; set; } = true;

		/// <summary>
		/// The bins found for the band and their power.
		/// </summary>
		public BinGroup Bins { get; set; }

		/// <summary>
		/// The band's absolute level in dB.
		/// </summary>
		public double MarkerLevel { get; set; }

		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
