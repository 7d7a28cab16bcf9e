/*
 * Models one WiMAX carrier and writes it as a WIMAX XML element. GenerateXML writes the name and
 * the window flag, then picks a fixed layout by mobility: GenerateXML_WIMAX1 for Mobility.Fixed
 * and GenerateXML_WIMAX2 otherwise. Both helpers write hard-coded Tx, frame and PDU settings and
 * take only the center frequency and power level from the carrier. The advanced-properties dialog
 * is shown modally and disposed when it closes.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.WiMAX
{
	public class Carrier : SingleCarrierBase
	{
		/// <summary>
		/// Selects the XML layout and forms the standard name; for example, Fixed gives WiMAX
		/// Fixed.
		/// </summary>
		private Mobility mobility;
		private bool showRx = false;
		/// <summary>
		/// Interpolation starts at 96. ShowRxGenerateControls is only passed on to the properties
		/// dialog.
		/// </summary>
		public Carrier(double SampleFrequency, double CenterFrequency, double PowerLevel, int Priority, bool ShowRxGenerateControls, Mobility Mobility)
			: base(SampleFrequency, CenterFrequency, PowerLevel, Priority)
		{
            mobility = Mobility;
            this.showRx = ShowRxGenerateControls;
            Interpolation = 96;
        }

		public override string StandardName { get { return "WiMAX " + mobility.ToString(); } }

		public override void GenerateXML(XmlWriter xml, IFormatProvider FormatProvider)
		{
			xml.WriteStartElement("WIMAX");
			// A grouped carrier is named group name, hyphen, carrier name.
			if (Parent == null)
				xml.WriteAttributeString("Name", CarrierName);
			else
				xml.WriteAttributeString("Name", Parent.GroupName + "-" + CarrierName);
			// W is written in lowercase here. It is true when windowing is forced on, or is
			// automatic with auto_window set.
			if (Windowed == eWindowedMode.Yes || (Windowed == eWindowedMode.Automatic && auto_window))
				xml.WriteAttributeString("W", "true");
			else
				xml.WriteAttributeString("W", "false");

			// The helpers add attributes to the open WIMAX element. They must therefore run before
			// any child element is written and before WIMAX is closed.
			if (mobility == Mobility.Fixed)
				GenerateXML_WIMAX1(xml, FormatProvider);
			else
				GenerateXML_WIMAX2(xml, FormatProvider);

			xml.WriteEndElement(); // </WIMAX>
		}

		/// <summary>
		/// Writes the Mobility.Fixed layout: BW on the open WIMAX element, then a Tx element, then
		/// a Frames element holding one TDD frame. It works only while WIMAX is open and has no
		/// children yet.
		/// </summary>
		public void GenerateXML_WIMAX1(XmlWriter xml, IFormatProvider FormatProvider)
		{
			xml.WriteAttributeString("BW", "10.0*MHz");

			xml.WriteStartElement("Tx");
			// Only the center frequency and the power level vary. Alpha and L are fixed literals,
			// so the Interpolation property does not reach this output.
			xml.WriteAttributeString("Freq", center_freq.ToString("F1", FormatProvider) + "*Hz");
			xml.WriteAttributeString("PL", PowerLevel.ToString(FormatProvider));
			xml.WriteAttributeString("Alpha", "0.16");
			xml.WriteAttributeString("L", "2");
			xml.WriteEndElement();

			xml.WriteStartElement("Frames");
			xml.WriteAttributeString("PHY", "OFDM");
			xml.WriteAttributeString("Type", "TDD");
			xml.WriteAttributeString("DLR", "0.63");
			xml.WriteAttributeString("FD", "5e-3");
			// A single frame numbered 0. Its Downlink uses 26 for NB, with random QPSK data.
			xml.WriteStartElement("Frame");
			xml.WriteAttributeString("FN", "0");
			xml.WriteStartElement("Downlink");
			xml.WriteAttributeString("NB", "26");
			xml.WriteAttributeString("Source", "Rand");
			xml.WriteAttributeString("MT", "QPSK");
			xml.WriteEndElement();

			// The Uplink lists fifteen PDUs, IDs 0 through 14, each with NB 1, a random source and
			// QPSK.
			xml.WriteStartElement("Uplink");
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

			// Closes Uplink, then Frame, then Frames. The WIMAX element stays open so GenerateXML
			// can close it.
			xml.WriteEndElement(); // </Uplink>
			xml.WriteEndElement(); // </Frame>
			xml.WriteEndElement(); // </Frames>	
		}

		/// <summary>
		/// Writes the non-fixed layout: a 20 MHz BW and NFFT 2048 on WIMAX, then a Tx element, then
		/// one frame whose PDUs carry X, Y, W and H values.
		/// </summary>
		public void GenerateXML_WIMAX2(XmlWriter xml, IFormatProvider FormatProvider)
		{
			xml.WriteAttributeString("BW", "20.0*MHz");
			xml.WriteAttributeString("NFFT", "2048");

			xml.WriteStartElement("Tx");
			// As in the fixed layout, only the center frequency and the power level come from the
			// carrier; L is the literal 1*1.
			xml.WriteAttributeString("Freq", center_freq.ToString("F1", FormatProvider) + "*Hz");
			xml.WriteAttributeString("PL", PowerLevel.ToString(FormatProvider));
			xml.WriteAttributeString("Alpha", "0.16");
			xml.WriteAttributeString("L", "1*1");
			xml.WriteEndElement();

			xml.WriteStartElement("Frames");
			xml.WriteAttributeString("PHY", "OFDM");
			// No Type attribute is written here, unlike the fixed layout, and DLR is 0.5.
			xml.WriteAttributeString("DLR", "0.5");
			xml.WriteAttributeString("FD", "5e-3");
			xml.WriteStartElement("Frame");
			xml.WriteAttributeString("FN", "0");
			// The Downlink holds two PDUs: ID 0 with X 0, Y 4, W 1, H 26, and ID 1 with X 1, Y 0,
			// W 8, H 30.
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
			// Closes Downlink.
			xml.WriteEndElement();

			// The Uplink holds one PDU, ID 0, with X 0, Y 0, W 9 and H 26.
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
			
			// Closes Uplink, Frame and Frames in that order, which leaves WIMAX open.
			xml.WriteEndElement();
			xml.WriteEndElement();
			xml.WriteEndElement();
		}

		public override void ShowAdvancedProperties(IWin32Window owner)
		{
			// The using block disposes the modal dialog once it closes.
			using (WiMaxAdvancedProperties f = new WiMaxAdvancedProperties(this, showRx))
				f.ShowDialog(owner);
		}
	}
}
