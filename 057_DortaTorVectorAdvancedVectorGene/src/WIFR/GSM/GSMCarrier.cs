/*
 * Models one GSM carrier that serialises itself to XML and can be rebuilt from it. GenerateXML
 * writes a GSM element holding Tx settings, an optional Rx block and a Frame of eight timeslots,
 * each with a data source, an optional random seed and the modulation. CreateFromXML reads the
 * same layout back, taking priority from the carrier name and filling the timeslot arrays by ID.
 * The Rx block is stepped over on reading, so its values are not restored.
 */
using System;
using DortaTor.Vector.Scripting;
using System.Xml;
using System.Windows.Forms;
using System.Drawing.Design;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.GSM
{
    /// <summary>
    /// Class representing a carrier standard GSM
    /// </summary>
    public class GSMCarrier : SingleCarrierBase
    {
        /// <summary>
        /// Receive-side settings, written only when generateRx is set; rx_users starts at 0 and
        /// demodulation_enable at false.
        /// </summary>
        internal int rx_users;
        internal double rx_tune = 0;
        internal string rx_rfn = "Ref_files/CO.bin";
        internal bool demodulation_enable = false;

        internal double tx_alpha = 0.22;

        /// <summary>
        /// Passed to the advanced properties dialog to decide whether the reverse link controls are
        /// shown.
        /// </summary>
        bool showRx = false;

        /// <summary>
        /// Create GSM blank carrier
        /// </summary>
        /// <param name="sampleFrequency">Sample frequency (Hz)</param>
        /// <param name="centerFrequency">Carrier center frequency (Hz)</param>
        /// <param name="powerLevel">Power level (dB)</param>
        /// <param name="priority">Priority in which this carrier is generated</param>
        /// <param name="showRxGenerateControls">True: Reversed link properties are visible and enabled in Advanced Properties window</param>
        /// <param name="modulation">Option of GMSK or EDGE</param>
        public GSMCarrier(double sampleFrequency, double centerFrequency, double powerLevel, Int32 priority, bool showRxGenerateControls, string modulation)
            : base(sampleFrequency, centerFrequency, powerLevel, priority)
        {
            // Both constructors mark the carrier as resampled with an interpolation factor of 192,
            // which CreateFromXML later overwrites with the stored L value.
            this.showRx = showRxGenerateControls;
            this.resampled = true;
            this.Interpolation = 192;
            this.Modulation = modulation;
        }

        /// <summary>
        /// Leaves modulation at its field default of "GMSK"; CreateFromXML uses this overload and
        /// then sets modulation from the timeslot MT attributes.
        /// </summary>
        public GSMCarrier(double sampleFrequency, double centerFrequency, double powerLevel, Int32 priority, bool showRxGenerateControls) : base(sampleFrequency, centerFrequency, powerLevel, priority)
        {
            this.showRx = showRxGenerateControls;
            this.resampled = true;
            this.Interpolation = 192;
        }

        private string modulation = "GMSK";

        /// <summary>
        /// Option of GSMK or EDGE
        /// </summary>
        public string Modulation
        {
            get { return modulation; }
            set { modulation = value; }
        }

        /// <summary>
        /// "GSM (GMSK)" or "GSM (EDGE)", depending on modulation setting
        /// </summary>
        public override string StandardName
        {
            // For example, a modulation of "EDGE" gives "GSM (EDGE)".
            get { return "GSM (" + modulation + ")"; }
        }

        public override void GenerateXML(XmlWriter xml, IFormatProvider FormatProvider)
        {
            //start carrier field
            xml.WriteStartElement("GSM");
            // A grouped carrier is written as GroupName-CarrierName, which is the form
            // CreateFromXML splits on '-' to recover the priority.
            if (this.Parent == null)
            {
                xml.WriteAttributeString("Name", this.CarrierName);
            }
            else
            {
                xml.WriteAttributeString("Name", ((CarrierGroupBase)this.Parent).GroupName + "-" + this.CarrierName);
            }
            // Windowing is written as "True" when forced on, or when set to Automatic and
            // auto_window is true; every other case writes "False".
            if ((this.Windowed == eWindowedMode.Yes) || ((this.Windowed == eWindowedMode.Automatic) && (this.auto_window == true)))
            {
                xml.WriteAttributeString("W", "True");
            }
            else
                xml.WriteAttributeString("W", "False");

            //start transmit filed
            xml.WriteStartElement("Tx");
            // Frequencies use one decimal place plus a "*Hz" suffix, for example 1000000.0*Hz.
            xml.WriteAttributeString("DesiredFreq", center_freq.ToString("F1", FormatProvider) + "*Hz");
            xml.WriteAttributeString("Freq", actual_freq.ToString("F1", FormatProvider) + "*Hz");
            xml.WriteAttributeString("L", this.Interpolation.ToString(FormatProvider));
            xml.WriteAttributeString("PL", this.PowerLevel.ToString(FormatProvider));
            xml.WriteEndElement();

            //start receive filed (if required)
            if (generateRx)
            {
                // Rx and DE are written only here; DE uses bool.ToString, so it is always "True"
                // or "False".
                xml.WriteStartElement("Rx");
                xml.WriteAttributeString("RFn", this.rx_rfn);
                xml.WriteAttributeString("Users", this.rx_users.ToString(FormatProvider));
                xml.WriteAttributeString("Tune", this.rx_tune.ToString("F1", FormatProvider) + "*Hz");
                xml.WriteAttributeString("DE", this.demodulation_enable.ToString());

                xml.WriteEndElement();
            }

            //start frame data
            xml.WriteStartElement("Frame");
            // Each of the eight timeslots carries its own User element, and all of them repeat the
            // same carrier-wide modulation.
            for (int i = 0; i < 8; i++)
            {
                xml.WriteStartElement("Timeslot");
                xml.WriteAttributeString("ID", i.ToString(FormatProvider));
                xml.WriteStartElement("User");
                xml.WriteAttributeString("Source", this.timeslot_sources[i]);
                // A seed is written only for a "rand" source, compared case-insensitively, with a
                // seed above zero, so a seed of 0 means no Seed attribute.
                if (this.timeslot_sources[i].ToLowerInvariant() == "rand" && this.timeslot_randseeds[i] > 0)
                {
                    xml.WriteAttributeString("Seed", this.timeslot_randseeds[i].ToString(FormatProvider));
                }
                xml.WriteAttributeString("MT", modulation);
                xml.WriteEndElement();
                xml.WriteEndElement();
            }
            xml.WriteEndElement();

            xml.WriteEndElement();
        }

        /// <summary>
        /// Both arrays are indexed by timeslot ID 0 to 7 and default to a random source with seed
        /// 0.
        /// </summary>
        internal string[] timeslot_sources = new string[8] { "Rand", "Rand", "Rand", "Rand", "Rand", "Rand", "Rand", "Rand" };
        internal int[] timeslot_randseeds = new int[8];

        public static SingleCarrierBase CreateFromXML(XmlReader xmltxt, double fsamp, bool showRxGenerateControls, IFormatProvider formatProvider)
        {
            //start carrier field
            xmltxt.Read();      //go into the GSM field
            String carrierName = xmltxt.GetAttribute("Name");
            Int32 cPriority = 0;

            // "C3" gives priority 3, and a grouped name such as "G1-C3" splits to "C3" and also
            // gives 3; a name without a number after its C throws.
            if (carrierName.StartsWith("C", StringComparison.OrdinalIgnoreCase))
            {
                cPriority = Convert.ToInt16(carrierName.Substring(1), formatProvider);
            }
            else
            {
                cPriority = Convert.ToInt16(carrierName.Split('-')[1].Substring(1), formatProvider);
            }
            // Only "True" switches windowing to Yes; "False" leaves the carrier at its constructor
            // default.
            Boolean cWindowed = Convert.ToBoolean(xmltxt.GetAttribute("W"));

            xmltxt.ReadStartElement("GSM");

            // After ReadStartElement("GSM"), the reader sits on Tx, so these attributes come from
            // the Tx element. Freq is not read back.
            double freq = Common.ParseXMLfrequency(xmltxt.GetAttribute("DesiredFreq"), formatProvider);
            Int32 interpolation = Convert.ToInt16(xmltxt.GetAttribute("L"), formatProvider);
            Double pl = Convert.ToDouble(xmltxt.GetAttribute("PL"), formatProvider);

            //start transmit filed
            xmltxt.ReadStartElement("Tx");
            // The Rx element is only consumed so the reader can reach Frame; none of its
            // attributes are read.
            if (xmltxt.IsStartElement("Rx"))
            {
                xmltxt.ReadStartElement("Rx");
            }

            GSMCarrier retVal = new GSMCarrier(fsamp, freq, pl, cPriority, showRxGenerateControls);
            retVal.Interpolation = interpolation;
            if (cWindowed)
            {
                retVal.Windowed = eWindowedMode.Yes;
            }

            //start frame data
            xmltxt.ReadStartElement("Frame");
            // Continues while the current node is a Timeslot, so the loop ends at the closing
            // Frame tag.
            while (xmltxt.LocalName == "Timeslot")
            {
                Int32 tsn = Convert.ToInt16(xmltxt.GetAttribute("ID"), formatProvider);
                xmltxt.ReadStartElement("Timeslot");
                string timeslot = xmltxt.GetAttribute("Source");
                // A missing Seed gives null, which Convert.ToInt16 turns into 0, the same value
                // GenerateXML leaves out.
                Int32 tsrandseed = Convert.ToInt16(xmltxt.GetAttribute("Seed"), formatProvider);
                string mod = xmltxt.GetAttribute("MT");
                // Each non-empty MT overwrites the modulation, so the last timeslot's value wins.
                if (!string.IsNullOrEmpty(mod))
                {
                    retVal.modulation = mod;
                }
                xmltxt.ReadStartElement("User");
                xmltxt.ReadEndElement();
                // An ID outside 0 to 7 throws IndexOutOfRangeException.
                retVal.timeslot_sources[tsn] = timeslot;
                retVal.timeslot_randseeds[tsn] = tsrandseed;
            }
            xmltxt.ReadEndElement();

            xmltxt.ReadEndElement();


            return retVal;
        }

        public override void ShowAdvancedProperties(IWin32Window owner)
        {
            // Opens the dialog modally and disposes of it when the dialog closes.
            using (GSMAdvancedProperties props = new GSMAdvancedProperties(this, showRx))
                props.ShowDialog(owner);
        }
    }
}
