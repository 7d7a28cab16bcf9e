/*
 * Holds one TD-SCDMA carrier's settings and seven timeslots of users, writes them out as a TDSCDMA
 * XML element, and rebuilds a carrier from that element. Carrier attributes sit on TDSCDMA,
 * frequency and filter settings on Tx, receive settings on an optional Rx, and the timeslots in a
 * single Subframe inside Frame. CreateFromXML reads in the same order that GenerateXML writes, and
 * restores the Rx settings when that element is present. The advanced-properties dialog works on
 * the same fields and Timeslots array.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.TDSCDMA
{
    /// <summary>
    /// TD-SCDMA Single Carrier
    /// </summary>
    public class Carrier : SingleCarrierBase
    {
        #region Parameters
        private bool showRx = false;
        internal double tx_alpha = 0.22;
        internal int sf = 16;
        internal double fchip = 1.28e6;

        internal string rx_rfn = "Ref-files/CO.bin";
        internal int rx_users = 32;
        internal double rx_tune = 0;
        internal bool demodulation_enable = false;

        /// <summary>
        /// Fixed at seven entries. The constructor fills each one, and CreateFromXML reads exactly
        /// seven Timeslot elements into them.
        /// </summary>
        internal Timeslot[] Timeslots = new Timeslot[7];
        #endregion

        /// <summary>
        /// Add a TDSCDMA carrier to the waveform
        /// </summary>
        /// <param name="SampleFrequency">Sample Frequency of waveform</param>
        /// <param name="CenterFrequency">Center frequency</param>
        /// <param name="PowerLevel">Power level in dBFs</param>
        /// <param name="Priority">Priority - 0 is highest, larger values are lower priority</param>
        public Carrier(double SampleFrequency, double CenterFrequency, double PowerLevel, int Priority, bool ShowRxGenerateControls)
            : base(SampleFrequency, CenterFrequency, PowerLevel, Priority)
        {
            showRx = ShowRxGenerateControls;
            // A fixed factor that, unlike LTE, is not derived from SampleFrequency.
            Interpolation = 96;

            // Initialize timeslots
            for (int i = 0; i < 7; i++)
            {
                Timeslots[i] = new Timeslot();

                // Each timeslot keeps the Timeslot defaults, except that index 1 has its Direction
                // set to U.
                if (i == 1) Timeslots[i].Direction = "U";
            }
        }

        /// <summary>
        /// StandardName
        /// </summary>
        public override string StandardName
        {
            get { return "TDSCDMA"; }
        }

        /// <summary>
        /// Generate XML
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="FormatProvider"></param>
        public override void GenerateXML(XmlWriter xml, IFormatProvider FormatProvider)
        {
			xml.WriteStartElement("TDSCDMA");

			if(Parent == null) xml.WriteAttributeString("Name", CarrierName);
            else xml.WriteAttributeString("Name", ((CarrierGroup)Parent).GroupName + "-" + CarrierName);
            xml.WriteAttributeString("PL", PowerLevel.ToString(FormatProvider));
			xml.WriteAttributeString("Fchip", fchip.ToString("F1", FormatProvider) + "*Hz");
			xml.WriteAttributeString("SF", sf.ToString(FormatProvider));
            if (Windowed == eWindowedMode.Yes || (Windowed == eWindowedMode.Auto && auto_window))
                xml.WriteAttributeString("W", "true");
            else xml.WriteAttributeString("W", "false");

            // Write Tx step
            xml.WriteStartElement("Tx");
            xml.WriteAttributeString("L", Interpolation.ToString(FormatProvider));
            xml.WriteAttributeString("DesiredFreq", center_freq.ToString("F1", FormatProvider) + "*Hz");
            xml.WriteAttributeString("Freq", center_freq.ToString("F1", FormatProvider) + "*Hz");
            xml.WriteAttributeString("Alpha", tx_alpha.ToString(FormatProvider));
            xml.WriteEndElement();

            // Write Rx
            if (generateRx)
            {
                xml.WriteStartElement("Rx");
                xml.WriteAttributeString("RFn", rx_rfn);
                xml.WriteAttributeString("Users", rx_users.ToString(FormatProvider));
                xml.WriteAttributeString("Tune", rx_tune.ToString("F1") + "*Hz");
                xml.WriteAttributeString("DE", demodulation_enable.ToString());
                xml.WriteEndElement();
            }
			
			// Write Frame
			xml.WriteStartElement("Frame");
			
			// No framing yet - just a subframe
			xml.WriteStartElement("Subframe");
			
			// Generate timeslots
			for(int i = 0; i < Timeslots.Length; i++)
			{
				xml.WriteStartElement("Timeslot");
				xml.WriteAttributeString("Link", Timeslots[i].Direction);
				
				foreach(User user in Timeslots[i].Users)
				{
					xml.WriteStartElement("User");
					xml.WriteAttributeString("Code", user.Number.ToString(FormatProvider));
					xml.WriteAttributeString("MT", user.Modulation);
					// Every user is written with Source Rand, and CreateFromXML does not read
					// Source.
					xml.WriteAttributeString("Source", "Rand");
					xml.WriteEndElement();
				}
				
				// A timeslot with no users is written as an empty Timeslot element.
				xml.WriteEndElement(); // End Timeslot
			}
			
			// End subframe
			xml.WriteEndElement();
			
			// Close off Frame
			xml.WriteEndElement();
			
			// Close off TDSCDMA
			xml.WriteEndElement();
		}

        /// <summary>
        /// Parse a TD-SCDMA carrier from an XML Reader
        /// </summary>
		public static SingleCarrierBase CreateFromXML(System.Xml.XmlReader xmltxt, double Fsamp, 
            bool ShowRxGenerateControls, IFormatProvider FormatProvider)
		{
			// Read TDSCDMA element
			xmltxt.Read();
			
			// Get the name attribute
			string carr_name = xmltxt.GetAttribute("Name");
			int priority = 0;  // Not yet parsed
			// A bare name such as "C3" gives priority 3. Otherwise the text after the first dash
			// loses its first character, so "G1-C3" also gives 3.
			if(carr_name.StartsWith("C"))
			    priority = Convert.ToInt16(carr_name.Substring(1), FormatProvider);
			else
			{
				string [] name_comp = carr_name.Split('-');
				priority = Convert.ToInt16(name_comp[1].Substring(1), FormatProvider);
			}
			
			double power_level = Convert.ToDouble(xmltxt.GetAttribute("PL"), FormatProvider);
			double fchip = Common.ParseXMLfrequency(xmltxt.GetAttribute("Fchip"), FormatProvider);
			int sf = Convert.ToInt16(xmltxt.GetAttribute("SF"), FormatProvider);
			// PL, Fchip, SF and W are read while the reader is still on the TDSCDMA element.
			bool windowed = Convert.ToBoolean(xmltxt.GetAttribute("W"));
			
			// Read the TDSCDMA step
			xmltxt.ReadStartElement("TDSCDMA");
			
			// Read the Tx step
			int L = Convert.ToInt16(xmltxt.GetAttribute("L"), FormatProvider);
			double freq = Common.ParseXMLfrequency(xmltxt.GetAttribute("DesiredFreq"), FormatProvider);
			double alpha = Convert.ToDouble(xmltxt.GetAttribute("Alpha"), FormatProvider);
			// Tx is written empty, so this steps straight to the next element: Rx if present,
			// otherwise Frame.
			xmltxt.ReadStartElement("Tx");

			Carrier newCarrier = new Carrier(Fsamp, freq, power_level, priority, ShowRxGenerateControls);
			newCarrier.Interpolation = L;
			newCarrier.fchip = fchip;
			newCarrier.sf = sf;
			newCarrier.tx_alpha = alpha;
			newCarrier.Windowed = windowed ? eWindowedMode.Yes : eWindowedMode.No;

			// Read the optional Rx step
			if (xmltxt.IsStartElement("Rx"))
			{
				// An Rx element is present only if Rx generation was on when the file was saved,
				// so generateRx is turned back on.
				newCarrier.generateRx = true;
				newCarrier.rx_rfn = xmltxt.GetAttribute("RFn");
				newCarrier.rx_users = Convert.ToInt32(xmltxt.GetAttribute("Users"), FormatProvider);
				newCarrier.rx_tune = Common.ParseXMLfrequency(xmltxt.GetAttribute("Tune"), FormatProvider);
				newCarrier.demodulation_enable = Convert.ToBoolean(xmltxt.GetAttribute("DE"));
				// Rx carries only attributes, so this steps past it to Frame.
				xmltxt.ReadStartElement("Rx");
			}
			
			// Read the frame
			xmltxt.ReadStartElement("Frame");
			xmltxt.ReadStartElement("Subframe");

			// Reads exactly seven timeslots in array order. If the next element is not a Timeslot,
			// ReadStartElement throws XmlException.
			for(int j = 0; j < 7; j++)
			{
				newCarrier.Timeslots[j].Direction = xmltxt.GetAttribute("Link");
				xmltxt.ReadStartElement("Timeslot");
				
				// Drops the users added by the constructor, so that only the saved users remain.
				newCarrier.Timeslots[j].Users.Clear();
                while (xmltxt.LocalName == "User")
                {
                    // The Code attribute is parsed with Convert.ToInt16 under the current culture.
                    User newuser = new User(Convert.ToInt16(xmltxt.GetAttribute("Code")));
                    newuser.Modulation = xmltxt.GetAttribute("MT");
                    newCarrier.Timeslots[j].Users.Add(newuser);

                    xmltxt.ReadStartElement("User");
                }
				
				// Expects a Timeslot end tag, which exists only when the timeslot was written with
				// at least one User.
				xmltxt.ReadEndElement(); // Timeslot
			}

			xmltxt.ReadEndElement(); // Subframe
			xmltxt.ReadEndElement(); // Frame

			// Close off TDSCDMA
			xmltxt.ReadEndElement();
			
			return newCarrier;
		}

        /// <summary>
        /// Show the carrier's advanced properties
        /// </summary>
        /// <param name="owner"></param>
        public override void ShowAdvancedProperties(IWin32Window owner)
        {
            TDSCDMAAdvancedProperties props = new TDSCDMAAdvancedProperties(this, showRx);
            props.ShowDialog(owner);
        }
    }
}
