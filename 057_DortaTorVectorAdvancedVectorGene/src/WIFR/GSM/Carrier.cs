using System;
using System.Windows.Forms;
using System.Xml;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.GSM
{
    /// <summary>
    /// GSM Single Carrier
    /// </summary>
    public class Carrier : SingleCarrierBase
    {
        #region Properties
        /// <summary>
        /// Read and written only by the advanced properties dialog; GenerateXML never writes it to
        /// the XML.
        /// </summary>
        internal double tx_alpha = 0.22;
        internal string rx_rfn = "Ref_files/CO.bin";
        internal int rx_users = 0;  // No. of associated users
        internal double rx_tune = 0;
        internal bool demodulation_enable = false;
        private bool showRx = false;

        /// <summary>
        /// Modulation Type
        /// </summary>
        private string modulation = "GMSK";
        #endregion

        #region Variables
        /// <summary>
        /// Timeslot sources list - source will either be "Rand" or
        /// the filename (from a list of BIN/TXT files) chosen by the user
        /// </summary>
        internal string[] timeslot_sources = new string[] { "Rand", "Rand", "Rand", "Rand", "Rand", "Rand", "Rand", "Rand" };
        /// <summary>
        /// Seeds start at zero, and a zero or negative seed is left out of the XML, so only
        /// positive seeds survive a save.
        /// </summary>
        internal int[] timeslot_randseeds = new int[8];
        #endregion

        /// <summary>
        /// Add a GSM carrier to the waveform
        /// </summary>
        public Carrier(double SampleFrequency, double CenterFrequency, double PowerLevel,
                        int Priority, bool ShowRxGenerateControls, string Modulation)
            : base(SampleFrequency, CenterFrequency, PowerLevel, Priority)
        {
            // The dialog gets this flag, and the flag is not stored in the XML, so the caller of
            // CreateFromXML has to pass it in again.
            showRx = ShowRxGenerateControls;
            resampled = true;
            // The interpolation is fixed for GSM and does not depend on the sample frequency,
            // unlike LTE.
            Interpolation = 192;

            // The other constructor keeps the default "GMSK"; on load, any MT attribute that is
            // present and not empty replaces the modulation.
            modulation = Modulation;
        }

        /// <summary>
        /// Add a GSM carrier to the waveform
        /// </summary>
        public Carrier(double SampleFrequency, double CenterFrequency, double PowerLevel,
            int Priority, bool ShowRxGenerateControls)
            : base(SampleFrequency, CenterFrequency, PowerLevel, Priority)
        {
            showRx = ShowRxGenerateControls;
            resampled = true;
            Interpolation = 192;
        }

        /// <summary>
        /// Modulation Type
        /// </summary>
        public string Modulation
        {
            get { return modulation; }
            set { modulation = value; }
        }

        /// <summary>
        /// StandardName
        /// </summary>
        public override string StandardName
        {
            // The display name follows the modulation, so changing Modulation changes this text
            // too.
            get { return "GSM (" + modulation + ")"; }
        }


        /// <summary>
        /// Serialize the carrier and timeslot settings to XML
        /// </summary>
        public override void GenerateXML(XmlWriter xml, IFormatProvider FormatProvider)
        {
   			xml.WriteStartElement("GSM");
			// The name is "C<priority>" for a lone carrier and "<group>-C<priority>" inside a
			// group, and CreateFromXML depends on this format to get the priority back.
			if(Parent == null) xml.WriteAttributeString("Name", CarrierName);
			else xml.WriteAttributeString("Name", Parent.GroupName + "-" + CarrierName);
            // Auto mode writes "True" only when auto_window is set; on load, any "True" becomes a
            // plain true or false.
            if(Windowed == eWindowedMode.Yes || (Windowed == eWindowedMode.Auto && auto_window))
                xml.WriteAttributeString("W", "True");
            else xml.WriteAttributeString("W", "False");

			// Write Tx step
			xml.WriteStartElement ("Tx");
            // Frequencies use one decimal place and a "*Hz" suffix, e.g. 935200000.0*Hz; only
            // DesiredFreq is read back on load.
            xml.WriteAttributeString ("DesiredFreq", center_freq.ToString("F1", FormatProvider) + "*Hz");
            xml.WriteAttributeString ("Freq", actual_freq.ToString("F1", FormatProvider) + "*Hz");
            xml.WriteAttributeString("L", Interpolation.ToString(FormatProvider));
			xml.WriteAttributeString("PL", PowerLevel.ToString(FormatProvider));
			xml.WriteEndElement();
			
			// Write Rx Step
			if(generateRx)
			{
				xml.WriteStartElement ("Rx");
				xml.WriteAttributeString ("RFn", rx_rfn);
				xml.WriteAttributeString ("Users", rx_users.ToString(FormatProvider));
                xml.WriteAttributeString("Tune", rx_tune.ToString("F1", FormatProvider) + "*Hz");
                xml.WriteAttributeString("DE", demodulation_enable.ToString());
                xml.WriteEndElement();
			}
			
			// Write Frame
			xml.WriteStartElement ("Frame");
			
			// A GSM frame always has exactly 8 timeslots, written in ID order 0 to 7.
			for(int i = 0; i < 8; i++)
			{
				xml.WriteStartElement ("Timeslot");
				xml.WriteAttributeString ("ID", i.ToString(FormatProvider));
				xml.WriteStartElement ("User");
				xml.WriteAttributeString ("Source", timeslot_sources[i]);
                // The comparison ignores case; a seed is written only for random sources whose
                // seed is above zero.
                if (timeslot_sources[i].ToLower() == "rand" && timeslot_randseeds[i] > 0)
                    xml.WriteAttributeString("Seed", timeslot_randseeds[i].ToString(FormatProvider));

                // Every timeslot gets the same carrier-wide modulation; on load, the MT value read
                // last wins.
                xml.WriteAttributeString("MT", modulation);
				xml.WriteEndElement();
				xml.WriteEndElement();
			}
			
			// Close off
			xml.WriteEndElement();
			
			xml.WriteEndElement();
		}

        /// <summary>
        /// Parse a Carrier from an XmlReader
        /// </summary>
		public static SingleCarrierBase CreateFromXML(System.Xml.XmlReader xmltxt, double Fsamp, bool ShowRxGenerateControls, IFormatProvider FormatProvider)
		{
			// Read GSM element
			xmltxt.Read();
			
			// Get the name attribute
			string carr_name = xmltxt.GetAttribute("Name");
			// A name such as "C3" gives priority 3, and "G1-C3" gives 3 from the part after the
			// dash. A name with no "C" at the start and no dash throws an exception.
			int priority = 0;  // Not yet parsed
			if(carr_name.StartsWith("C"))
				priority = Convert.ToInt16(carr_name.Substring(1), FormatProvider);
			else
			{
				string [] name_comp = carr_name.Split('-');
				priority = Convert.ToInt16(name_comp[1].Substring(1), FormatProvider);
			}
			
			// A saved "True" loads as Yes; "False" keeps the base class default for Windowed.
			bool windowed = Convert.ToBoolean(xmltxt.GetAttribute("W"));
			
			// Read the GSM step
			xmltxt.ReadStartElement("GSM");
			
			// Read the Tx step
			double freq = Common.ParseXMLfrequency(xmltxt.GetAttribute("DesiredFreq"), FormatProvider);
			// Convert.ToInt16 limits L to the range -32768 to 32767 and throws an exception
			// outside it.
			int L = Convert.ToInt16(xmltxt.GetAttribute("L"), FormatProvider);
			double power_level = Convert.ToDouble(xmltxt.GetAttribute("PL"), FormatProvider);
			// This only steps past Tx when Tx is an empty element. If an Rx element was written,
			// it is skipped so that the reader reaches Frame.
			xmltxt.ReadStartElement("Tx");
			if(xmltxt.MoveToContent() == XmlNodeType.Element && xmltxt.LocalName == "Rx")
				xmltxt.Skip();
			
			Carrier newCarrier = new Carrier(Fsamp, freq, power_level, priority, ShowRxGenerateControls);
			// Overrides the fixed 192 set by the constructor, so the saved interpolation wins.
			newCarrier.Interpolation = L;
			if (windowed) newCarrier.Windowed = eWindowedMode.Yes;
			
			// Read the frame
			xmltxt.ReadStartElement("Frame");
			// The loop keeps going while the reader is on a Timeslot element, so the number of
			// timeslots comes from the file. An ID outside 0 to 7 throws an exception on the
			// array.
			while(xmltxt.LocalName == "Timeslot")
			{
				int timeslot = Convert.ToInt16(xmltxt.GetAttribute("ID"), FormatProvider);
                xmltxt.ReadStartElement("Timeslot");
				
				// User
				string source = xmltxt.GetAttribute("Source");
                // A missing Seed attribute gives null, which Convert.ToInt16 turns into 0, meaning
                // the seed is not set.
                int tsrandseed = Convert.ToInt16(xmltxt.GetAttribute("Seed"), FormatProvider);

				string mt = xmltxt.GetAttribute("MT");
                // A missing MT attribute gives null, which is not equal to "", so null is assigned
                // and the modulation is lost.
                if (mt != "") newCarrier.modulation = mt;
				
				xmltxt.ReadStartElement("User");
				// Closes the Timeslot. This assumes User is an empty element and that Timeslot
				// contains nothing else.
				xmltxt.ReadEndElement();
				
				// Set the timeslot parameters
                newCarrier.timeslot_sources[timeslot] = source;
                newCarrier.timeslot_randseeds[timeslot] = tsrandseed;
            }
            xmltxt.ReadEndElement();
			
			// Close off GSM
			xmltxt.ReadEndElement();
			
			return newCarrier;
		}

        /// <summary>
        /// Show the carrier's advanced properties
        /// </summary>
        /// <param name="owner"></param>
        public override void ShowAdvancedProperties(IWin32Window owner)
        {
            // The dialog edits this carrier directly and is shown modally over owner.
            GSMAdvancedProperties props = new GSMAdvancedProperties(this, showRx);
            props.ShowDialog(owner);
        }
    }
}
