/*
 * Models one WCDMA or CDMA2k carrier: chip rate, symbol count, spreading factor, receive settings
 * and a user list. The constructor picks the chip rate from the type and fills a default user
 * list. GenerateXML writes these settings to a CDMA element. CreateFromXML reads that element
 * back, calls the constructor, then overwrites the settings and replaces the users with the parsed
 * ones. Rx settings are written only when generateRx is set and are skipped on reading, so a
 * loaded carrier keeps the defaults below for them.
 */
namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.CDMA
{
    using NationalInstruments.UI;
    using NationalInstruments.UI.WindowsForms;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using System.Xml;

    public class CDMACarrier : SingleCarrierBase
    {
        internal double rx_tune;
        internal bool demodulation_enable;

        /// <summary>
        /// Chip rate in Hz. The constructor sets it from the type, it is written as Fchip, and when
        /// read back it also selects the type.
        /// </summary>
        internal double fchip = 3.84e6;
        internal int nsym = 16;
        internal int sf = 256;
        internal double tx_alpha = 0.22;

        /// <summary>
        /// Receive settings appear only in the Rx element; CreateFromXML skips that element, so
        /// these initial values stay after a load.
        /// </summary>
        internal string rx_rfn = "Ref-files/CO.bin";
        internal int rx_users = 32;
        internal CDMAType cdma_type;
        private bool showRx;

        /// <summary>
        /// Written and read in list order, one User element each.
        /// </summary>
        internal List<User> users = new List<User>();

        public CDMACarrier(CDMAType cDMAType, double sampleFrequency, double centerFrequency, double powerLevel, int priority, bool showRxGenerateControls)
            : base(sampleFrequency, centerFrequency, powerLevel, priority)
        {
            showRx = showRxGenerateControls;
            // Default interpolation; CreateFromXML replaces it with the L attribute.
            this.Interpolation = 32;
            cdma_type = cDMAType;
            // A type other than the two cases leaves fchip at its initial 3.84e6.
            switch (cdma_type)
            {
                case CDMAType.WCDMA:
                    fchip = 3.84e6;
                    break;
                case CDMAType.CDMA2k:
                    fchip = 1.2288e6;
                    break;
            }
            // Twelve default QPSK users with random source; CreateFromXML clears them before
            // adding the parsed users.
            this.users.Add(new User() { Code = 32, MT = "QPSK", Source = "Rand" });
            this.users.Add(new User() { Code = 43, MT = "QPSK", Source = "Rand" });
            this.users.Add(new User() { Code = 64, MT = "QPSK", Source = "Rand" });
            this.users.Add(new User() { Code = 95, MT = "QPSK", Source = "Rand" });
            this.users.Add(new User() { Code = 112, MT = "QPSK", Source = "Rand" });
            this.users.Add(new User() { Code = 133, MT = "QPSK", Source = "Rand" });
            this.users.Add(new User() { Code = 194, MT = "QPSK", Source = "Rand" });
            this.users.Add(new User() { Code = 175, MT = "QPSK", Source = "Rand" });
            this.users.Add(new User() { Code = 212, MT = "QPSK", Source = "Rand" });
            this.users.Add(new User() { Code = 233, MT = "QPSK", Source = "Rand" });
            this.users.Add(new User() { Code = 204, MT = "QPSK", Source = "Rand" });
            this.users.Add(new User() { Code = 245, MT = "QPSK", Source = "Rand" });
        }

        /// <summary>
        /// Any type other than WCDMA is reported as CDMA2k.
        /// </summary>
        public override string StandardName { get { return cdma_type == CDMAType.WCDMA ? "WCDMA" : "CDMA2k"; } }

        internal class User
        {
            public int Code;

            public string MT;

            public string Source;

            public double SineFreq;

            public double SinePO;

            public override string ToString() { return "User Code " + Code.ToString(); }
        }

        public int Nsym
        {
            get
            {
                return nsym;
            }
            set
            {
                nsym = value;
            }
        }

        public override void GenerateXML(XmlWriter xml, IFormatProvider FormatProvider)
        {
            xml.WriteStartElement("CDMA");
            // A grouped carrier is named "group-carrier"; CreateFromXML takes the priority from
            // the part after the dash.
            if (Parent == null)
                xml.WriteAttributeString("Name", this.CarrierName);
            else
                xml.WriteAttributeString("Name", ((CDMACarrierGroup)this.Parent).GroupName + "-" + this.CarrierName);
            // Frequencies are written with one decimal and a "*Hz" suffix, the form
            // Common.ParseXMLfrequency reads back.
            xml.WriteAttributeString("Fchip", fchip.ToString("F1", FormatProvider) + "*Hz");
            xml.WriteAttributeString("Nsym", nsym.ToString(FormatProvider));
            xml.WriteAttributeString("SF", sf.ToString(FormatProvider));

            // W is True for forced windowing, or for automatic mode when auto_window is set. On
            // reading, True maps to Yes, and False leaves the constructor's setting.
            if ((this.Windowed == eWindowedMode.Yes) || (this.Windowed == eWindowedMode.Automatic && auto_window))
                xml.WriteAttributeString("W", "True");
            else
                xml.WriteAttributeString("W", "False");

            xml.WriteStartElement("Tx");
            xml.WriteAttributeString("L", this.Interpolation.ToString(FormatProvider));
            xml.WriteAttributeString("DesiredFreq", this.center_freq.ToString("F1", FormatProvider) + "*Hz");
            // Freq is written for reference; CreateFromXML uses only DesiredFreq.
            xml.WriteAttributeString("Freq", this.actual_freq.ToString("F1", FormatProvider) + "*Hz");
            xml.WriteAttributeString("PL", this.PowerLevel.ToString(FormatProvider));
            xml.WriteEndElement();
            if (generateRx)
            {
                xml.WriteStartElement("Rx");
                xml.WriteAttributeString("RFn", this.rx_rfn);
                xml.WriteAttributeString("Users", this.rx_users.ToString(FormatProvider));
                xml.WriteAttributeString("Tune", this.rx_tune.ToString("F1", FormatProvider) + "*Hz");
                xml.WriteAttributeString("DE", this.demodulation_enable.ToString());
                xml.WriteEndElement();
            }

            xml.WriteStartElement("Frame");

            foreach (User c in this.users)
            {
                xml.WriteStartElement("User");
                xml.WriteAttributeString("Code", c.Code.ToString(FormatProvider));
                xml.WriteAttributeString("MT", c.MT);
                xml.WriteAttributeString("Source", c.Source);
                // Sine sources get Freq and PO; this test ignores case.
                if (c.Source.ToLowerInvariant() == "sine")
                {
                    xml.WriteAttributeString("Freq", c.SineFreq.ToString(FormatProvider));
                    xml.WriteAttributeString("PO", c.SinePO.ToString(FormatProvider));
                }
                xml.WriteEndElement();
            }
            xml.WriteEndElement();

            xml.WriteEndElement();
        }

        public static SingleCarrierBase CreateFromXML(XmlReader xmltxt, double fsamp, bool showRxGenerateControls, System.IFormatProvider formatProvider)
        {
            // Reads one node, which is expected to be the CDMA element, so its attributes can be
            // taken before moving on.
            xmltxt.Read();

            string cname = xmltxt.GetAttribute("Name");
            int priority = 0;
            // "C12" gives priority 12. Otherwise the name is split at '-' and the second part
            // loses its first character, so "G1-C3" gives 3.
            if (cname.StartsWith("C", StringComparison.OrdinalIgnoreCase))
                priority = Convert.ToInt16(cname.Substring(1), formatProvider);
            else
            {
                string[] cn = cname.Split(new char[] { '-' });
                priority = Convert.ToInt16(cn[1].Substring(1), formatProvider);
            }
            double fchipi = Common.ParseXMLfrequency(xmltxt.GetAttribute("Fchip"), formatProvider);
            int nsymi = System.Convert.ToInt16(xmltxt.GetAttribute("Nsym"), formatProvider);
            int sfi = System.Convert.ToInt16(xmltxt.GetAttribute("SF"), formatProvider);
            bool wi = Convert.ToBoolean(xmltxt.GetAttribute("W"), formatProvider);


            // Moves onto Tx, so the next attributes come from Tx.
            xmltxt.ReadStartElement("CDMA");
            double cenF = Common.ParseXMLfrequency(xmltxt.GetAttribute("DesiredFreq"), formatProvider);
            int interpol = Convert.ToInt16(xmltxt.GetAttribute("L"), formatProvider);
            double pl = Convert.ToDouble(xmltxt.GetAttribute("PL"), formatProvider);

            // After this the reader is on the element that follows Tx: Frame, or the Rx element
            // written when generateRx is set, which is skipped.
            xmltxt.ReadStartElement("Tx");
            if (xmltxt.IsStartElement("Rx"))
                xmltxt.Skip();
            CDMAType cdmaT = CDMAType.WCDMA;
            if (fchipi == 3.84e6)
                cdmaT = CDMAType.WCDMA;
            else if (fchipi == 1.2288e6)
                cdmaT = CDMAType.CDMA2k;
            // The constructor adds default users, which are cleared below.
            WIFR.CDMA.CDMACarrier theCDMA = new WIFR.CDMA.CDMACarrier(cdmaT, fsamp, cenF, pl, priority, showRxGenerateControls);

            theCDMA.fchip = fchipi;
            theCDMA.nsym = nsymi;
            theCDMA.sf = sfi;

            theCDMA.Interpolation = interpol;
            if (wi)
                theCDMA.Windowed = eWindowedMode.Yes;
            theCDMA.users.Clear();

            // Must be recorded before ReadStartElement, because afterwards the reader has moved
            // past Frame.
            bool emptyFrame = xmltxt.IsStartElement("Frame") && xmltxt.IsEmptyElement;
            xmltxt.ReadStartElement("Frame");
            while (xmltxt.Name == "User")
            {

                int code = Convert.ToInt16(xmltxt.GetAttribute("Code"), formatProvider);
                string mt = xmltxt.GetAttribute("MT");
                string source = xmltxt.GetAttribute("Source");
                double freq = 0;
                double po = 0;
                // Only an exact "Sine" reads Freq and PO; otherwise both stay 0.
                if (source == "Sine")
                {
                    freq = Common.ParseXMLfrequency(xmltxt.GetAttribute("Freq"), formatProvider);
                    po = Convert.ToDouble(xmltxt.GetAttribute("PO"), formatProvider);
                }

                xmltxt.ReadStartElement("User");

                User c = new User() { Code = code, MT = mt, Source = source, SineFreq = freq, SinePO = po };
                theCDMA.users.Add(c);
            }
            // The first call closes Frame (an empty Frame has no end tag) and the second closes
            // CDMA, which leaves the reader after this carrier.
            if (!emptyFrame)
                xmltxt.ReadEndElement();
            xmltxt.ReadEndElement();

            return theCDMA;
        }

        public override void ShowAdvancedProperties(IWin32Window owner)
        {
            // The dialog gets showRx to decide whether to show receive controls, and it is
            // disposed after it closes.
            using (CDMAAdvancedProperties cap = new CDMAAdvancedProperties(this, this.showRx))
                cap.ShowDialog(owner);
        }
    }
}
