/*
 * Models one WiMAX carrier that writes itself to an XML carrier description and can be rebuilt
 * from one. The mobility chosen at construction picks one of two constant frame layouts.
 * GenerateXML opens a WIMAX element with the name and windowing, then hands off to the fixed or
 * mobile writer. That writer adds bandwidth attributes, a Tx element holding frequency and power,
 * and a Frames tree of fixed PDUs. CreateFromXML reads back only the header and Tx parts, works
 * out mobility from the NFFT attribute and skips the frame tree. Between carriers only the
 * frequency, power, name, windowing and mobility vary.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.WiMAX
{
    public class WiMaxCarrier : SingleCarrierBase
    {
        private Boolean showRx = false;
        /// <summary>
        /// Fixed selects the WIMAX1 layout in GenerateXML and any other value selects WIMAX2; its
        /// enum text is also appended to StandardName.
        /// </summary>
        private Mobility mobility;

        public WiMaxCarrier(double sampleFrequency, double centerFrequency, double powerLevel, int priority, bool showRxGenerateControls, Mobility mobility)
            : base(sampleFrequency, centerFrequency, powerLevel, priority)
        {
            this.mobility = mobility;
            showRx = showRxGenerateControls;
            // Set the same for both mobility modes, after the base constructor has run.
            Interpolation = 96;
        }

        public override string StandardName
        {
            get
            {
                // Gives "WiMAX Fixed" for fixed mobility; other values add their own enum name in
                // the same way.
                return "WiMAX " + mobility.ToString();
            }
        }

        public override void GenerateXML(XmlWriter xml, System.IFormatProvider FormatProvider)
        {
            xml.WriteStartElement("WIMAX");
            // A grouped carrier's name carries its group prefix, e.g. group "G1" and carrier "C3"
            // give "G1-C3"; CreateFromXML relies on that dash to find the carrier part.
            if (Parent == null)
                xml.WriteAttributeString("Name", CarrierName);
            else
                xml.WriteAttributeString("Name", ((CarrierGroupBase)Parent).GroupName + "-" + CarrierName);
            // Automatic mode is resolved here through auto_window, so the file holds only true or
            // false; on reload the carrier comes back as Yes or No, never Automatic.
            if ((this.Windowed == eWindowedMode.Yes) || ((this.Windowed == eWindowedMode.Automatic) && auto_window))
                xml.WriteAttributeString("W", "true");
            else
                xml.WriteAttributeString("W", "false");

            // Both layout writers add attributes to the still-open WIMAX element before writing
            // their first child, so they must be called before anything else is written inside it.
            if (mobility == Mobility.Fixed)
                GenerateXML_WIMAX1(xml, FormatProvider);
            else
                GenerateXML_WIMAX2(xml, FormatProvider);

            // Closes WIMAX; the layout writer has already closed its Tx and Frames children.
            xml.WriteEndElement();
        }

        /// <summary>
        /// Reads a carrier written by GenerateXML. Only the mobile layout writes NFFT, which gives
        /// the mobility back; the fixed frame layout is skipped, as GenerateXML writes it again.
        /// </summary>
        public static SingleCarrierBase CreateFromXML(XmlReader xmltxt, double fsamp, bool showRxGenerateControls, IFormatProvider formatProvider)
        {
            // Moves the reader onto the WIMAX element so that GetAttribute reads that element's
            // attributes.
            xmltxt.Read();
            // Name is required: if it is missing, the StartsWith call on the next line throws on
            // null.
            string name = xmltxt.GetAttribute("Name");
            // "C3" and "G1-C3" both give priority 3.
            int priority = Convert.ToInt16(name.StartsWith("C", StringComparison.OrdinalIgnoreCase) ? name.Substring(1) : name.Split('-')[1].Substring(1), formatProvider);
            // Convert.ToBoolean accepts "true" or "false" in any letter case, and a missing W
            // attribute (null) gives false.
            bool windowed = Convert.ToBoolean(xmltxt.GetAttribute("W"));
            // Only the presence of NFFT is checked, so any value, even an empty one, means mobile.
            Mobility mobility = xmltxt.GetAttribute("NFFT") == null ? Mobility.Fixed : Mobility.Mobile;
            // Consumes the WIMAX start tag and leaves the reader on Tx, whose attributes hold the
            // frequency and the power level.
            xmltxt.ReadStartElement("WIMAX");
            // Freq is stored as the number followed by "*Hz" and is passed whole to
            // Common.ParseXMLfrequency.
            double freq = Common.ParseXMLfrequency(xmltxt.GetAttribute("Freq"), formatProvider);
            double pl = Convert.ToDouble(xmltxt.GetAttribute("PL"), formatProvider);
            // Tx is written with no content, so this consumes it completely and leaves the reader
            // on Frames.
            xmltxt.ReadStartElement("Tx");
            // Passes over the whole Frames subtree and leaves the reader on the WIMAX end tag.
            xmltxt.Skip();
            // Alpha, L, BW and the frame data are not read back; the new carrier writes them again
            // from its mobility.
            return new WiMaxCarrier(fsamp, freq, pl, priority, showRxGenerateControls, mobility) { Windowed = windowed ? eWindowedMode.Yes : eWindowedMode.No };
        }

        /// <summary>
        /// Fixed layout: 10 MHz bandwidth and one TDD frame. The downlink is a single 26-block QPSK
        /// entry with no PDUs, and the uplink has fifteen one-block QPSK PDUs with IDs 0 to 14, all
        /// with Source "Rand".
        /// </summary>
        public void GenerateXML_WIMAX1(XmlWriter xml, IFormatProvider formatProvider)
        {
            // Lands on the WIMAX element, because no child element is open yet.
            xml.WriteAttributeString("BW", "10.0*MHz");

            xml.WriteStartElement("Tx");

            // F1 keeps one decimal, e.g. 3.5e9 gives "3500000000.0*Hz"; the provider sets the
            // decimal separator, so the file must be read back with a compatible provider.
            xml.WriteAttributeString("Freq", center_freq.ToString("F1", formatProvider) + "*Hz");
            xml.WriteAttributeString("PL", PowerLevel.ToString(formatProvider));
            xml.WriteAttributeString("Alpha", "0.16");
            xml.WriteAttributeString("L", "2");

            xml.WriteEndElement(); //Tx

            xml.WriteStartElement("Frames");
            xml.WriteAttributeString("PHY", "OFDM");
            xml.WriteAttributeString("Type", "TDD");
            xml.WriteAttributeString("DLR", "0.63");
            xml.WriteAttributeString("FD", "5e-3");

            xml.WriteStartElement("Frame");
            xml.WriteAttributeString("FN", "0");

            xml.WriteStartElement("Downlink");
            xml.WriteAttributeString("NB", "26");
            xml.WriteAttributeString("Source", "Rand");
            xml.WriteAttributeString("MT", "QPSK");
            xml.WriteEndElement();

            xml.WriteStartElement("Uplink");
            // The uplink PDUs below differ only in their ID.
            xml.WriteStartElement("PDU");
            xml.WriteAttributeString("ID", "0");
            xml.WriteAttributeString("NB", "1");
            xml.WriteAttributeString("Source", "Rand");
            xml.WriteAttributeString("MT", "QPSK");
            xml.WriteEndElement();
            xml.WriteStartElement("PDU");
            xml.WriteAttributeString("ID", "1");
            xml.WriteAttributeString("NB", "1");
            xml.WriteAttributeString("Source", "Rand");
            xml.WriteAttributeString("MT", "QPSK");
            xml.WriteEndElement();
            xml.WriteStartElement("PDU");
            xml.WriteAttributeString("ID", "2");
            xml.WriteAttributeString("NB", "1");
            xml.WriteAttributeString("Source", "Rand");
            xml.WriteAttributeString("MT", "QPSK");
            xml.WriteEndElement();
            xml.WriteStartElement("PDU");
            xml.WriteAttributeString("ID", "3");
            xml.WriteAttributeString("NB", "1");
            xml.WriteAttributeString("Source", "Rand");
            xml.WriteAttributeString("MT", "QPSK");
            xml.WriteEndElement();
            xml.WriteStartElement("PDU");
            xml.WriteAttributeString("ID", "4");
            xml.WriteAttributeString("NB", "1");
            xml.WriteAttributeString("Source", "Rand");
            xml.WriteAttributeString("MT", "QPSK");
            xml.WriteEndElement();
            xml.WriteStartElement("PDU");
            xml.WriteAttributeString("ID", "5");
            xml.WriteAttributeString("NB", "1");
            xml.WriteAttributeString("Source", "Rand");
            xml.WriteAttributeString("MT", "QPSK");
            xml.WriteEndElement();
            xml.WriteStartElement("PDU");
            xml.WriteAttributeString("ID", "6");
            xml.WriteAttributeString("NB", "1");
            xml.WriteAttributeString("Source", "Rand");
            xml.WriteAttributeString("MT", "QPSK");
            xml.WriteEndElement();
            xml.WriteStartElement("PDU");
            xml.WriteAttributeString("ID", "7");
            xml.WriteAttributeString("NB", "1");
            xml.WriteAttributeString("Source", "Rand");
            xml.WriteAttributeString("MT", "QPSK");
            xml.WriteEndElement();
            xml.WriteStartElement("PDU");
            xml.WriteAttributeString("ID", "8");
            xml.WriteAttributeString("NB", "1");
            xml.WriteAttributeString("Source", "Rand");
            xml.WriteAttributeString("MT", "QPSK");
            xml.WriteEndElement();
            xml.WriteStartElement("PDU");
            xml.WriteAttributeString("ID", "9");
            xml.WriteAttributeString("NB", "1");
            xml.WriteAttributeString("Source", "Rand");
            xml.WriteAttributeString("MT", "QPSK");
            xml.WriteEndElement();
            xml.WriteStartElement("PDU");
            xml.WriteAttributeString("ID", "10");
            xml.WriteAttributeString("NB", "1");
            xml.WriteAttributeString("Source", "Rand");
            xml.WriteAttributeString("MT", "QPSK");
            xml.WriteEndElement();
            xml.WriteStartElement("PDU");
            xml.WriteAttributeString("ID", "11");
            xml.WriteAttributeString("NB", "1");
            xml.WriteAttributeString("Source", "Rand");
            xml.WriteAttributeString("MT", "QPSK");
            xml.WriteEndElement();
            xml.WriteStartElement("PDU");
            xml.WriteAttributeString("ID", "12");
            xml.WriteAttributeString("NB", "1");
            xml.WriteAttributeString("Source", "Rand");
            xml.WriteAttributeString("MT", "QPSK");
            xml.WriteEndElement();
            xml.WriteStartElement("PDU");
            xml.WriteAttributeString("ID", "13");
            xml.WriteAttributeString("NB", "1");
            xml.WriteAttributeString("Source", "Rand");
            xml.WriteAttributeString("MT", "QPSK");
            xml.WriteEndElement();
            xml.WriteStartElement("PDU");
            xml.WriteAttributeString("ID", "14");
            xml.WriteAttributeString("NB", "1");
            xml.WriteAttributeString("Source", "Rand");
            xml.WriteAttributeString("MT", "QPSK");
            xml.WriteEndElement();
            // Closes Uplink after the last PDU.
            xml.WriteEndElement();

            // Frame and Frames must be closed in this order so that the caller's closing
            // WriteEndElement applies to WIMAX.
            xml.WriteEndElement(); //Frame

            xml.WriteEndElement(); //Frames
        }

        /// <summary>
        /// Mobile layout: 20 MHz bandwidth with NFFT 2048, and a frame without the Type attribute.
        /// The downlink has two QPSK PDUs and the uplink has one, each placed by X, Y, W and H.
        /// </summary>
        public void GenerateXML_WIMAX2(XmlWriter xml, IFormatProvider formatProvider)
        {
            xml.WriteAttributeString("BW", "20.0*MHz");
            // CreateFromXML takes mobility from this attribute alone; removing it would make the
            // carrier reload as Fixed.
            xml.WriteAttributeString("NFFT", "2048");

            xml.WriteStartElement("Tx");

            xml.WriteAttributeString("Freq", center_freq.ToString("F1", formatProvider) + "*Hz");
            xml.WriteAttributeString("PL", PowerLevel.ToString(formatProvider));
            xml.WriteAttributeString("Alpha", "0.16");
            xml.WriteAttributeString("L", "1*1");

            xml.WriteEndElement(); //Tx

            xml.WriteStartElement("Frames");
            xml.WriteAttributeString("PHY", "OFDM");
            xml.WriteAttributeString("DLR", "0.5");
            xml.WriteAttributeString("FD", "5e-3");

            xml.WriteStartElement("Frame");
            xml.WriteAttributeString("FN", "0");

            // The downlink PDUs start at X 0 and X 1 with widths 1 and 8, so together they cover X
            // 0 to 9. That is the same extent as the single uplink PDU with W 9.
            xml.WriteStartElement("Downlink");
            xml.WriteAttributeString("SP", "False");
            xml.WriteStartElement("PDU");
            xml.WriteAttributeString("ID", "0");
            xml.WriteAttributeString("MT", "QPSK");
            xml.WriteAttributeString("X", "0");
            xml.WriteAttributeString("Y", "4");
            xml.WriteAttributeString("W", "1");
            xml.WriteAttributeString("H", "26");
            xml.WriteAttributeString("Source", "Rand");
            xml.WriteEndElement();
            xml.WriteStartElement("PDU");
            xml.WriteAttributeString("ID", "1");
            xml.WriteAttributeString("MT", "QPSK");
            xml.WriteAttributeString("X", "1");
            xml.WriteAttributeString("Y", "0");
            xml.WriteAttributeString("W", "8");
            xml.WriteAttributeString("H", "30");
            xml.WriteAttributeString("Source", "Rand");
            xml.WriteEndElement();
            // Closes Downlink; Uplink follows as a sibling inside Frame.
            xml.WriteEndElement();

            xml.WriteStartElement("Uplink");
            xml.WriteAttributeString("SP", "False");
            xml.WriteStartElement("PDU");
            xml.WriteAttributeString("ID", "0");
            xml.WriteAttributeString("MT", "QPSK");
            xml.WriteAttributeString("X", "0");
            xml.WriteAttributeString("Y", "0");
            xml.WriteAttributeString("W", "9");
            xml.WriteAttributeString("H", "26");
            xml.WriteAttributeString("Source", "Rand");
            xml.WriteEndElement();
            xml.WriteEndElement();

            xml.WriteEndElement(); //Frame

            xml.WriteEndElement(); //Frames
        }


        public override void ShowAdvancedProperties(IWin32Window owner)
        {
            // No further properties exist for this carrier, so only a message box is shown.
            MessageBox.Show("No advanced properties to show for WiMAX!");
        }
    }
}
