/*
 * Models one CDMA carrier, either WCDMA or CDMA2k, and converts it to and from XML. The
 * constructor sets the chip rate from the type and seeds twelve QPSK users with random sources.
 * GenerateXML writes a CDMA element holding Tx, an optional Rx and a Frame of User elements.
 * CreateFromXML reads that layout back: it builds the carrier through the constructor, then
 * overwrites its fields and replaces the seeded users. ShowAdvancedProperties opens a modal dialog
 * that edits the same instance.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Collections.Generic;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.CDMA
{
	public class Carrier : SingleCarrierBase
	{
		/// <summary>
		/// Chip rate in Hz. The constructor resets it from the CDMA type, and CreateFromXML
		/// overwrites it with the file's Fchip value.
		/// </summary>
		internal double fchip = 3.84e6;
		internal int nsym = 16;							// Number of Symbols
		internal int sf   = 256;
		internal double tx_alpha = 0.22;
		internal string rx_rfn = "Ref-files/CO.bin";
		internal int rx_users = 32;
		internal double rx_tune = 0;
		internal List<User> users = new List<User>();

		internal bool demodulation_enable = false;
		internal CDMAType cdma_type = CDMAType.WCDMA;

		/// <summary>
		/// One entry of the Frame element. SineFreq and SinePO reach the XML only when Source is
		/// sine, compared without regard to case.
		/// </summary>
		internal class User
		{
			public int Code;
			public string MT;
			public string Source;
			public double SineFreq;
			public double SinePO;

			public override string ToString()
			{
				return "User Code " + Code.ToString();
			}
		}

		private bool showRx = false;
		/// <summary>
		/// ShowRxGenerateControls is kept only for the properties dialog. A CDMAType other than
		/// WCDMA or CDMA2k leaves fchip at its 3.84e6 field default.
		/// </summary>
		public Carrier(CDMAType CDMAType, double SampleFrequency, double CenterFrequency, double PowerLevel, int Priority, bool ShowRxGenerateControls)
			: base(SampleFrequency, CenterFrequency, PowerLevel, Priority)
		{
			this.showRx = ShowRxGenerateControls;
            Interpolation = 32;

			cdma_type = CDMAType;
			if (cdma_type == CDMAType.WCDMA)
				fchip = 3.84e6;
			else if (cdma_type == CDMAType.CDMA2k)
				fchip = 1.2288e6;

			// Default frame of twelve QPSK users with random sources. CreateFromXML clears this
			// list before it loads the saved users.
			users.Add(new User { Code = 32, MT = "QPSK", Source = "Rand" });
			users.Add(new User { Code = 43, MT = "QPSK", Source = "Rand" });
			users.Add(new User { Code = 64, MT = "QPSK", Source = "Rand" });
			users.Add(new User { Code = 95, MT = "QPSK", Source = "Rand" });
			users.Add(new User { Code = 112, MT = "QPSK", Source = "Rand" });
			users.Add(new User { Code = 133, MT = "QPSK", Source = "Rand" });
			users.Add(new User { Code = 194, MT = "QPSK", Source = "Rand" });
			users.Add(new User { Code = 175, MT = "QPSK", Source = "Rand" });
			users.Add(new User { Code = 212, MT = "QPSK", Source = "Rand" });
			users.Add(new User { Code = 233, MT = "QPSK", Source = "Rand" });
			users.Add(new User { Code = 204, MT = "QPSK", Source = "Rand" });
			users.Add(new User { Code = 245, MT = "QPSK", Source = "Rand" });
		}

		/// <summary>
		/// Any type other than WCDMA reports CDMA2k.
		/// </summary>
		public override string StandardName { get { if (this.cdma_type == CDMAType.WCDMA) return "WCDMA"; else return "CDMA2k"; } }

		public int Nsym
		{
			get { return this.nsym; }
			set { this.nsym = value; }
		}

		public override void GenerateXML(XmlWriter xml, IFormatProvider FormatProvider)
		{
			xml.WriteStartElement("CDMA");
			// A carrier inside a group is named group name, hyphen, carrier name. CreateFromXML
			// splits on that hyphen to recover the priority.
			if (this.Parent == null)
				xml.WriteAttributeString("Name", CarrierName);
			else
				xml.WriteAttributeString("Name", this.Parent.GroupName + "-" + CarrierName);

			// Frequencies carry a *Hz suffix and one decimal; with an invariant provider, 3.84e6
			// becomes 3840000.0*Hz.
			xml.WriteAttributeString("Fchip", fchip.ToString("F1", FormatProvider) + "*Hz");
			xml.WriteAttributeString("Nsym", nsym.ToString(FormatProvider));
			xml.WriteAttributeString("SF", sf.ToString(FormatProvider));
			// W is True when windowing is forced on, or is automatic and auto_window is set;
			// otherwise it is False.
			if (this.Windowed == eWindowedMode.Yes || (this.Windowed == eWindowedMode.Automatic && this.auto_window))
				xml.WriteAttributeString("W", "True");
			else
				xml.WriteAttributeString("W", "False");

			xml.WriteStartElement("Tx");
			xml.WriteAttributeString("L", Interpolation.ToString(FormatProvider));
			// Both the desired and the actual frequency are written, but CreateFromXML reads back
			// only DesiredFreq.
			xml.WriteAttributeString("DesiredFreq", center_freq.ToString("F1", FormatProvider) + "*Hz");
			xml.WriteAttributeString("Freq", actual_freq.ToString("F1", FormatProvider) + "*Hz");
			xml.WriteAttributeString("PL", PowerLevel.ToString(FormatProvider));
			xml.WriteEndElement(); // </Tx>

			// The Rx element appears only when generateRx is set. CreateFromXML skips it, so the
			// rx_ fields keep their defaults after loading.
			if (generateRx)
			{
				xml.WriteStartElement("Rx");
				xml.WriteAttributeString("RFn", rx_rfn);
				xml.WriteAttributeString("Users", rx_users.ToString(FormatProvider));
				xml.WriteAttributeString("Tune", rx_tune.ToString("F1", FormatProvider) + "*Hz");
				xml.WriteAttributeString("DE", demodulation_enable.ToString());
				xml.WriteEndElement(); // </Rx>
			}

			xml.WriteStartElement("Frame");
			foreach (User user in users)
			{
				xml.WriteStartElement("User");
				xml.WriteAttributeString("Code", user.Code.ToString(FormatProvider));
				xml.WriteAttributeString("MT", user.MT);
				xml.WriteAttributeString("Source", user.Source);
				if (user.Source.ToLower() == "sine")
				{
					xml.WriteAttributeString("Freq", user.SineFreq.ToString(FormatProvider));
					xml.WriteAttributeString("PO", user.SinePO.ToString(FormatProvider));
				}
				xml.WriteEndElement(); // </User>
			}
			xml.WriteEndElement(); // </Frame>

			xml.WriteEndElement(); // </CDMA>
		}

		/// <summary>
		/// Reads the element layout written by GenerateXML in strict order: CDMA attributes, then
		/// Tx, then Frame with its User elements; an Rx element between Tx and Frame is skipped.
		/// </summary>
		public static SingleCarrierBase CreateFromXML(XmlReader xmltxt, double Fsamp, bool ShowRxGenerateControls, IFormatProvider FormatProvider)
		{
			// Advances one node. The reader must then sit on the CDMA start element, because its
			// attributes are read next.
			xmltxt.Read();

			string name = xmltxt.GetAttribute("Name");
			int priority = 0;
			// Priority comes from the digits after the leading letter: C7 gives 7, and a grouped
			// name such as X-C7 is split on the hyphen and also gives 7. A value outside the Int16
			// range throws.
			if (name.StartsWith("C"))
				priority = Convert.ToInt16(name.Substring(1), FormatProvider);
			else
			{
				string[] strs = name.Split('-');
				priority = Convert.ToInt16(strs[1].Substring(1), FormatProvider);
			}

			double fchip = Common.ParseXMLfrequency(xmltxt.GetAttribute("Fchip"), FormatProvider);
			int nsym = Convert.ToInt16(xmltxt.GetAttribute("Nsym"), FormatProvider);
			int sf = Convert.ToInt16(xmltxt.GetAttribute("SF"), FormatProvider);
			bool windowed = Convert.ToBoolean(xmltxt.GetAttribute("W"), FormatProvider);
			// Moves into the CDMA content. The next element must be Tx, and its attributes are
			// read before it is consumed.
			xmltxt.ReadStartElement("CDMA");

			double desired_freq = Common.ParseXMLfrequency(xmltxt.GetAttribute("DesiredFreq"), FormatProvider);
			int interpolation = Convert.ToInt16(xmltxt.GetAttribute("L"), FormatProvider);
			double power_level = Convert.ToDouble(xmltxt.GetAttribute("PL"), FormatProvider);
			xmltxt.ReadStartElement("Tx");
			if (xmltxt.IsStartElement("Rx"))
				xmltxt.Skip();

            // The type comes from an exact chip-rate match, and any other rate falls back to
            // WCDMA. c.fchip still receives the value from the file.
            var cdma_type = CDMAType.WCDMA;
            if (fchip == 3.84e6)
                cdma_type = CDMAType.WCDMA;
            else if (fchip == 1.2288e6)
                cdma_type = CDMAType.CDMA2k;

			Carrier c = new Carrier(cdma_type, Fsamp, desired_freq, power_level, priority, ShowRxGenerateControls);
			c.fchip = fchip;
			c.nsym = nsym;
			c.sf = sf;
			c.Interpolation = interpolation;
			// False keeps the Windowed value set by the base constructor rather than setting No.
			if (windowed)
				c.Windowed = eWindowedMode.Yes;
			c.users.Clear();

			// Captured before ReadStartElement, because an empty <Frame/> is consumed whole and
			// leaves no end tag to read later.
			bool emptyFrame = xmltxt.IsStartElement("Frame") && xmltxt.IsEmptyElement;
			xmltxt.ReadStartElement("Frame");
			// Each User is written empty, so ReadStartElement steps past it. The loop stops at the
			// Frame end tag.
			while (xmltxt.Name == "User")
			{
				int code = Convert.ToInt16(xmltxt.GetAttribute("Code"), FormatProvider);
				string mt = xmltxt.GetAttribute("MT");
				string source = xmltxt.GetAttribute("Source");
				double sinefreq = 0;
				double sinepo = 0;
				// Sine attributes are read only on an exact, case-sensitive match with Sine.
				if (source == "Sine")
				{
					sinefreq = Common.ParseXMLfrequency(xmltxt.GetAttribute("Freq"), FormatProvider);
					sinepo = Convert.ToDouble(xmltxt.GetAttribute("PO"), FormatProvider);
				}
				xmltxt.ReadStartElement("User");
				c.users.Add(new User { Code = code, MT = mt, Source = source, SineFreq = sinefreq, SinePO = sinepo, });
			}
			
			//</Frame>
			//</CDMA>
			if (!emptyFrame)
				xmltxt.ReadEndElement();	
			// Consumes the closing CDMA tag, which leaves the reader after this carrier.
			xmltxt.ReadEndElement();

			return c;
		}

		public override void ShowAdvancedProperties(IWin32Window owner)
		{
			// The dialog edits this carrier in place.
			CDMAAdvancedProperties f = new CDMAAdvancedProperties(this, showRx);
			f.ShowDialog(owner);
		}
	}
}
