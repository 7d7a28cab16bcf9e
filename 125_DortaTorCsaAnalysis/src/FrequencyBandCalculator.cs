using System.Collections.Generic;
using System.Linq;
using System.Xml;
using DortaTor.Csa.Analysis.Interfaces;

namespace DortaTor.Csa.Analysis
{
	/// <summary>
	/// Decides how an FFT analysis places its bands and adjusts the frequencies it finds. This one
	/// takes the bands as they are given; a derived calculator (e.g. DDCFreqBandCalc) moves them to
	/// where a signal chain puts them.
	/// </summary>
	public partial class FrequencyBandCalculator
	{
		public FrequencyBandCalculator()
			: this("Frequency Calculator", "FrequencyBandCalculator", "Analyzes the bands at the frequencies they give.")
		{
		}

		protected FrequencyBandCalculator(string name, string typeName, string description)
		{
			Name = name;
			TypeName = typeName;
			Description = description;
		}

		protected FrequencyBandCalculator(XmlElement elem)
			: this(elem.GetAttribute("Name"), elem.GetAttribute("TypeName"), elem.GetAttribute("Description"))
		{
		}

		public string Name { get; set; }

		public string TypeName { get; private set; }

		public string Description { get; set; }

		public virtual ISettingsControlBase SettingsControl
		{
			get { return null; }
		}

		/// <summary>
		/// The bands to analyze: the user's bands, null entries skipped.
		/// </summary>
		public virtual FrequencyBandList PreConfigureBandList(FrequencyBandList userBands, double[] fftData, double fs, bool isComplex)
		{
			FrequencyBandList bands = new FrequencyBandList();
			if (userBands != null)
				bands.AddRange(userBands.Where(band => band != null));
			return bands;
		}

		/// <summary>
		/// The bands that one located band stands for; here the band itself.
		/// </summary>
		public virtual IEnumerable<FrequencyBand> ConfigureBand(FrequencyBand inputBand, double fs, bool complex)
		{
			return new[] { inputBand };
		}

		/// <summary>
		/// The list of configured bands, once all are located; here unchanged.
		/// </summary>
		public virtual FrequencyBandList PostConfigureBandList(FrequencyBandList calcBands, double[] fftData, double fs, bool isComplex)
		{
			return calcBands;
		}

		/// <summary>
		/// The frequency of a tone found at foundFrequency; here unchanged.
		/// </summary>
		public virtual double AdjustFoundFrequency(double foundFrequency, double fs, bool complex)
		{
			return foundFrequency;
		}
	}
}
