/*
 * Holds the settings of one TD-SCDMA carrier: transmit parameters, optional receive settings, and
 * seven timeslots, each with a list of users. CreateFromXML rebuilds a carrier by reading
 * attributes and elements in exactly the order GenerateXML writes them, so the two methods must
 * change together. The showRx flag from the constructor is used only to configure the
 * advanced-properties dialog.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DortaTor.Vector.Scripting;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.TDSCDMA
{
    public class TDSCDMACarrier : SingleCarrierBase
    {
        internal double TxAlpha { get; set; } = 0.22;
        internal int Sf { get; set; } = 16;
        internal double Fchip { get; set; } = 1.28e6;

        internal string RxRfn { get; set; } = "Ref-files/CO.bin";
        internal int RxUsers { get; set; } = 32;
        /// <summary>
        /// Fixed at seven entries; the constructor fills every slot, and CreateFromXML reads
        /// exactly seven Timeslot elements into them.
        /// </summary>
        internal Timeslot[] Timeslots { get; set; } = new Timeslot[7];
        bool showRx;

        public TDSCDMACarrier(double sampleFrequency, double centerFrequency, double powerLevel, int priority, bool showRxGenerateControls)
                   : base(sampleFrequency, centerFrequency, powerLevel, priority)
        {
            showRx = showRxGenerateControls;
            // This replaces the interpolation the base constructor sets; CreateFromXML later
            // overwrites it with the saved L attribute.
            Interpolation = 96;

            // Create all timeslots, each with a single default user.
            for (int i = 0; i < Timeslots.Length; i++)
            {
                Timeslots[i] = new Timeslot();
                // Timeslot 1 is for uplink only.
                if (i == 1) { Timeslots[i].Direction = "U"; }
            }
        }

        public override string StandardName
        {
            get { return "TDSCDMA"; }
        }
        internal double RxTune { get; set; }
        internal bool DemodulationEnable { get; set; }

        /// <summary>
        /// Recreate this carrier from xml configuration within a carrier group element.
        /// </summary>
        public static SingleCarrierBase CreateFromXML(XmlReader xmltxt, double fsamp, bool showRxGenerateControls, IFormatProvider formatProvider)
        {
            // Moves the reader onto the TDSCDMA element so that its attributes can be read.
            xmltxt.Read();
            string name = xmltxt.GetAttribute("Name");
            short carrier;
            // A name starting with C is parsed from its second character, so "C3" gives 3;
            // otherwise the part after the first hyphen loses its first character, so "G1-C3"
            // gives 3. The result becomes the priority passed to the constructor.
            if (name.StartsWith("C", StringComparison.OrdinalIgnoreCase))
            {
                carrier = Convert.ToInt16(name.Substring(1), formatProvider);
            }
            else
            {
                carrier = Convert.ToInt16(name.Split('-')[1].Substring(1), formatProvider);
            }

            double power = Convert.ToDouble(xmltxt.GetAttribute("PL"), formatProvider);
            double fchip = Common.ParseXMLfrequency(xmltxt.GetAttribute("Fchip"), formatProvider);
            int sf = Convert.ToInt16(xmltxt.GetAttribute("SF"), formatProvider);
            bool windowed = Convert.ToBoolean(xmltxt.GetAttribute("W"));

            // Consumes the carrier element's start tag and leaves the reader on Tx, whose
            // attributes are read next.
            xmltxt.ReadStartElement("TDSCDMA");

            int interpolation = Convert.ToInt16(xmltxt.GetAttribute("L"), formatProvider);
            double freq = Common.ParseXMLfrequency(xmltxt.GetAttribute("DesiredFreq"), formatProvider);
            double alpha = Convert.ToDouble(xmltxt.GetAttribute("Alpha"), formatProvider);

            xmltxt.ReadStartElement("Tx");

            // The constructor's default timeslots and its interpolation of 96 are overwritten
            // below.
            TDSCDMACarrier carr = new TDSCDMACarrier(fsamp, freq, power, carrier, showRxGenerateControls);
            carr.Interpolation = interpolation;
            carr.Fchip = fchip;
            carr.Sf = sf;
            carr.TxAlpha = alpha;
            // A false W leaves Windowed at whatever value the base class gives it.
            if (windowed)
                carr.Windowed = eWindowedMode.Yes;

            // A file written with generateRx set has an Rx element at this position.
            if (xmltxt.IsStartElement("Rx"))
            {
                carr.RxRfn = xmltxt.GetAttribute("RFn");
                carr.RxUsers = Convert.ToInt32(xmltxt.GetAttribute("Users"), formatProvider);
                carr.RxTune = Common.ParseXMLfrequency(xmltxt.GetAttribute("Tune"), formatProvider);
                carr.DemodulationEnable = Convert.ToBoolean(xmltxt.GetAttribute("DE"));
                carr.generateRx = true;
                xmltxt.ReadStartElement("Rx");
            }
            xmltxt.ReadStartElement("Frame");
            xmltxt.ReadStartElement("Subframe");
            for (int i = 0; i < 7; i++)
            {

                // Link must be read before ReadStartElement, because that call moves the reader
                // off the Timeslot element.
                carr.Timeslots[i].Direction = xmltxt.GetAttribute("Link");
                // A timeslot with no users is written as an empty element and has no end tag, so
                // this flag must be captured here to skip ReadEndElement for it.
                bool emptyTimeslot = xmltxt.IsEmptyElement;
                xmltxt.ReadStartElement("Timeslot");
                // Removes the default user 0 added by the Timeslot constructor, so only the saved
                // users remain.
                carr.Timeslots[i].Users.Clear();
                // Reads consecutive User elements; each one is empty, so ReadStartElement steps
                // straight to the next sibling. The Source attribute is ignored.
                while (xmltxt.LocalName == "User")
                {
                    User user = new User(Convert.ToInt16(xmltxt.GetAttribute("Code")));
                    user.Modulation = xmltxt.GetAttribute("MT");
                    carr.Timeslots[i].Users.Add(user);
                    xmltxt.ReadStartElement("User");
                }
                if (!emptyTimeslot)
                {
                    xmltxt.ReadEndElement();
                }
            }
            // These calls close Subframe, Frame and the TDSCDMA carrier element, in that order.
            xmltxt.ReadEndElement();
            xmltxt.ReadEndElement();
            xmltxt.ReadEndElement();

            return carr;
        }

        /// <summary> 
        /// Writes this carrier's settings to the XML file within 
        /// the carrier group element. 
        /// </summary> 
        public override void GenerateXML(XmlWriter xml, IFormatProvider formatProvider)
        {
            xml.WriteStartElement("TDSCDMA");

            // Inside a group, the name is prefixed with the group name and a hyphen, which
            // CreateFromXML splits off when reading.
            if (Parent == null)
                xml.WriteAttributeString("Name", CarrierName);
            else
                xml.WriteAttributeString("Name", ((TDSCDMACarrierGroup)Parent).GroupName + "-" + CarrierName);

            xml.WriteAttributeString("PL", PowerLevel.ToString(formatProvider));
            xml.WriteAttributeString("Fchip", Fchip.ToString("F1", formatProvider) + "*Hz");
            xml.WriteAttributeString("SF", Sf.ToString(formatProvider));

            // In Automatic mode, the written flag reflects auto_window, so a reloaded carrier gets
            // Yes or keeps its default.
            if ((Windowed == eWindowedMode.Yes) || (Windowed == eWindowedMode.Automatic && auto_window))
            {
                xml.WriteAttributeString("W", "true");
            }
            else
            {
                xml.WriteAttributeString("W", "false");
            }

            xml.WriteStartElement("Tx");
            xml.WriteAttributeString("L", Interpolation.ToString(formatProvider));
            // DesiredFreq and Freq get the same value, and only DesiredFreq is read back. With an
            // invariant format, 1.28e6 is written as "1280000.0*Hz".
            xml.WriteAttributeString("DesiredFreq", center_freq.ToString("F1", formatProvider) + "*Hz");
            xml.WriteAttributeString("Freq", center_freq.ToString("F1", formatProvider) + "*Hz");
            xml.WriteAttributeString("Alpha", TxAlpha.ToString(formatProvider));

            xml.WriteEndElement();

            // CreateFromXML detects this optional element by checking for an Rx start element
            // right after Tx.
            if (generateRx)
            {
                xml.WriteStartElement("Rx");
                xml.WriteAttributeString("RFn", RxRfn);
                xml.WriteAttributeString("Users", RxUsers.ToString(formatProvider));
                xml.WriteAttributeString("Tune", RxTune.ToString("F1", formatProvider) + "*Hz");
                xml.WriteAttributeString("DE", DemodulationEnable.ToString());
                xml.WriteEndElement();
            }

            xml.WriteStartElement("Frame");

            xml.WriteStartElement("Subframe");
            for (int i = 0; i < Timeslots.Length; i++)
            {
                xml.WriteStartElement("Timeslot");
                xml.WriteAttributeString("Link", Timeslots[i].Direction);
                foreach (User user in Timeslots[i].Users)
                {
                    xml.WriteStartElement("User");
                    xml.WriteAttributeString("Code", user.Number.ToString(formatProvider));
                    xml.WriteAttributeString("MT", user.Modulation);
                    // Every user is written with the source "Rand", and the reader does not read
                    // this attribute back.
                    xml.WriteAttributeString("Source", "Rand");
                    xml.WriteEndElement();
                }
                xml.WriteEndElement();
            }
            xml.WriteEndElement();

            xml.WriteEndElement();
            xml.WriteEndElement();
        }

        public override void ShowAdvancedProperties(IWin32Window owner)
        {
            // The dialog is modal and is disposed once it closes.
            using (TDSCDMAAdvancedProperties dlg = new TDSCDMAAdvancedProperties(this, showRx))
            {
                dlg.ShowDialog(owner);
            }
        }

    }
}
