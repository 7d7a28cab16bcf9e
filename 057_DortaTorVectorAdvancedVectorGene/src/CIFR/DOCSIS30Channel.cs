/*
 * Represents a DOCSIS 3.0 channel that carries a modulation type, data source, seed, symbol rate
 * and interpolation on top of the base carrier. GenerateXML writes one Channel element with these
 * values. CreateFromXML reads the other direction: it takes the priority and baud from the DOCSIS
 * element and the interpolation and power from its Tx child. It then builds one channel per
 * Channel element inside Frame, all sharing those values. The reader must sit just before the
 * DOCSIS element, and the reads advance it in strict document order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using DortaTor.Vector.Scripting;

namespace DortaTor.Vector.AdvancedVectorGenerator.CIFR
{
	public class DOCSIS30Channel : SingleChannel
	{
		internal int rx_users;
		internal double rx_tune;
		internal bool demodulation_enable;
		internal int nsym = 2048;
		internal double baud = 5.12e6;
		internal double tx_alpha = 0.12;
		internal string rx_rfn = "Ref_files/C0.bin";

		internal string mt = "256QAM";
		internal string source = "Rand";
		internal string seed = "1";

		public DOCSIS30Channel(double sampleFrequency, double centerFrequency, double powerLevel, int priority,
			double modulationRate, int interpolation, string mt, string source, string seed)
			: base(sampleFrequency, centerFrequency, powerLevel, priority)
		{
			baud = modulationRate;
			// tx_l is not declared here, so it is inherited from the base channel.
			tx_l = interpolation;
			this.mt = mt;
			this.source = source;
			this.seed = seed;
		}

		public override string StandardName => "DOCSIS 3.0";

		public override void GenerateXML(XmlWriter xml)
		{
			xml.WriteStartElement("Channel");
			// Invariant culture keeps a period as the decimal separator, so 1.5e9 is written as
			// "1500000000.000000*Hz".
			xml.WriteAttributeString("LO", actual_freq.ToString("F6", CultureInfo.InvariantCulture) + "*Hz");
			xml.WriteAttributeString("MT", this.mt);
			xml.WriteAttributeString("Source", this.source);
			xml.WriteAttributeString("Seed", this.seed);
			xml.WriteAttributeString("PL", this.PowerLevel.ToString(CultureInfo.InvariantCulture));
			xml.WriteEndElement();
		}

		public override void ShowAdvancedProperties(IWin32Window owner)
		{
			// The using block disposes the dialog once the modal ShowDialog returns.
			using (DOCSIS30Properties properties = new DOCSIS30Properties(this))
				properties.ShowDialog(owner);
		}

		public static List<SingleChannel> CreateFromXML(XmlReader xmltxt, double fsamp, IFormatProvider formatProvider)
		{
			List<SingleChannel> list = new List<SingleChannel>();

			xmltxt.Read();
			// The first character of Name is dropped and the rest is parsed as the priority, so a
			// name like "X3" gives priority 3.
			int p = System.Convert.ToInt16(xmltxt.GetAttribute("Name").Substring(1), formatProvider);
			// Ver and Nsym are read but their values are discarded.
			xmltxt.GetAttribute("Ver");
			System.Convert.ToInt16(xmltxt.GetAttribute("Nsym"), formatProvider);
			double baud = Common.ParseXMLfrequency(xmltxt.GetAttribute("Baud"), formatProvider);

			xmltxt.ReadStartElement("DOCSIS");

			// This value is replaced by each channel's LO before it is used.
			double center_freq = Common.ParseXMLfrequency(xmltxt.GetAttribute("Freq"), formatProvider);
			int tx_l = System.Convert.ToInt16(xmltxt.GetAttribute("L"), formatProvider);
			double tx_pl = System.Convert.ToDouble(xmltxt.GetAttribute("PL"), formatProvider);
			System.Convert.ToDouble(xmltxt.GetAttribute("Alpha"), formatProvider); //tx_alpha unused

			xmltxt.ReadStartElement("Tx");
			xmltxt.ReadStartElement("Frame");

			for (; xmltxt.IsStartElement(); )
			{
				String mt_s = xmltxt.GetAttribute("MT");
				String source_s = xmltxt.GetAttribute("Source");
				// A missing Seed defaults to "0", while a directly constructed default channel
				// holds "1".
				String seed_s = xmltxt["Seed"] == null ? "0" : xmltxt["Seed"];

				center_freq = Common.ParseXMLfrequency(xmltxt.GetAttribute("LO"), formatProvider);

				DOCSIS30Channel ch = new DOCSIS30Channel(fsamp, center_freq, tx_pl, p, baud, tx_l, mt_s, source_s, seed_s);

				list.Add(ch);

				// The loop ends when no further Channel sibling exists or when the reader is no
				// longer on a start element.
				if (!xmltxt.ReadToNextSibling("Channel"))
				{
					break;
				}
			}

			// This consumes the end tag the reader reaches after the last Channel.
			xmltxt.ReadEndElement();

			return list;
		}

	}
}
