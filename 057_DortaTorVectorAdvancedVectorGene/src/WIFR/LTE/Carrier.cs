/*
 * Holds one LTE carrier's settings and payload list, writes them out as an LTE XML element, and
 * rebuilds a carrier from that element. GenerateXML and CreateFromXML must stay in step:
 * attributes sit on LTE, Tx, an optional Rx and Frame, and Frame holds Subframe elements of up to
 * two Slot elements, each with Payload elements inside. The constructor and the SampleFrequency
 * setter derive Interpolation from the sample frequency and the rate that FS picks for BW, while
 * loading keeps the stored L. The advanced-properties dialog shares the payload list through
 * Payloads.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.LTE
{
    /// <summary>
    /// LTE Single Carrier
    /// </summary>
    public class Carrier : SingleCarrierBase
    {
        #region Private variables
        /// <summary>
        /// Set only by the constructor; it chooses the Link letter written to Frame and the
        /// StandardName suffix.
        /// </summary>
        private Direction direction;
        /// <summary>
        /// The LTE Payloads
        /// </summary>
        private List<Payload> payloads = new List<Payload>();
        #endregion

        #region Internal parameters
        /// <summary>
        /// Cyclical Prefix Type
        /// </summary>
        internal CyclicalPrefix CP = CyclicalPrefix.Normal;

        /// <summary>
        /// Bandwidth in Hz. FS maps only six exact values to a rate, and this 5e6 default gives FS
        /// 7.68e6 when the constructor derives Interpolation.
        /// </summary>
        internal double BW = 5e6;
        /// <summary>
        /// Written with the "e16" format and restored unchanged by CreateFromXML.
        /// </summary>
        internal double TT = 1.0 / (24 * 10000);
        
        /// <summary>
        /// Synchronization Signals
        /// </summary>
        internal bool SP = true;

        /// <summary>
        /// Number of slots written to Frame. Slots pair into subframes, so 4 gives two Subframe
        /// elements; reading back needs at least 1.
        /// </summary>
        internal int FilledSlotCount = 4;

        /// <summary>
        /// The Rx settings are written only when generateRx is set. CreateFromXML skips the Rx
        /// element, so these keep their defaults on load.
        /// </summary>
        internal string rx_rfn = "Ref-files/CO.bin";
        internal double rx_tune = 0;
        internal bool demodulation_enable = false;
        /// <summary>
        /// Passed on to the advanced-properties dialog.
        /// </summary>
        private bool showRx = false;
        #endregion
        

        /// <summary>
        /// Add an LTE carrier to the LTE Waveform
        /// </summary>
        /// <param name="SampleFrequency">Sample Frequency of waveform</param>
        /// <param name="CenterFrequency">Center frequency</param>
        /// <param name="PowerLevel">Power level in dBFs</param>
        /// <param name="Priority">Priority - 0 is highest, larger values are lower priority</param>
        public Carrier(double SampleFrequency, double CenterFrequency, double PowerLevel,
            int Priority, bool ShowRxGenerateControls, Direction Direction)
            : base(SampleFrequency, CenterFrequency, PowerLevel, Priority)
        {
            showRx = ShowRxGenerateControls;
            // Field initializers have already run, so BW is 5e6 and FS is 7.68e6 here; for
            // example, SampleFrequency 92.16e6 gives 12. The cast drops any fraction.
            Interpolation = (int)(SampleFrequency / FS);
            direction = Direction;
        }

        /// <summary>
        /// StandardName
        /// </summary>
        public override string StandardName
        {
            // Enum ToString gives the member name, e.g. "LTE Uplink".
            get { return "LTE " + Direction.ToString(); }
        }

        /// <summary>
        /// Generate the LTE carrier XML
        /// </summary>
        /// <param name="xml">XmlWriter</param>
        /// <param name="FormatProvider">Format provider</param>
        public override void GenerateXML(XmlWriter xml, IFormatProvider FormatProvider)
        {
			xml.WriteStartElement("LTE");
			// A grouped carrier is named GroupName-CarrierName; CreateFromXML takes the priority
			// from the part after the dash.
			if(Parent == null) xml.WriteAttributeString("Name", CarrierName);
            else xml.WriteAttributeString("Name", Parent.GroupName + "-" + CarrierName);
            // Written with the "*Hz" suffix so that Common.ParseXMLfrequency can read it back.
            xml.WriteAttributeString("BW", BW.ToString(FormatProvider) + "*Hz");

            // Auto is resolved when writing, so a reloaded carrier sees only Yes or No.
            if (Windowed == eWindowedMode.Yes || (Windowed == eWindowedMode.Auto && auto_window))
                xml.WriteAttributeString("W", "true");
            else xml.WriteAttributeString("W", "false");

            // Write Tx step
            xml.WriteStartElement("Tx");
            // Both the requested and the actual frequency are written; only DesiredFreq is read
            // back.
            xml.WriteAttributeString("DesiredFreq", center_freq.ToString("F1", FormatProvider) + "*Hz");
            xml.WriteAttributeString("Freq", actual_freq.ToString("F1", FormatProvider) + "*Hz");
			xml.WriteAttributeString("PL", PowerLevel.ToString(FormatProvider));
            xml.WriteAttributeString("Alpha", "0.16");
            xml.WriteAttributeString("L", Interpolation.ToString(FormatProvider));
			xml.WriteAttributeString("SP", SP.ToString(FormatProvider));
			xml.WriteAttributeString("TT", TT.ToString("e16", FormatProvider));
            xml.WriteAttributeString("FilledSlotCount", FilledSlotCount.ToString(FormatProvider));
			xml.WriteEndElement();

            // Write Rx
            if (generateRx)
            {
                xml.WriteStartElement("Rx");
                xml.WriteAttributeString("RFn", rx_rfn);
                xml.WriteAttributeString("Tune", rx_tune.ToString("F1") + "*Hz");
                xml.WriteAttributeString("DE", demodulation_enable.ToString());
                xml.WriteEndElement();
            }

			// Write Frame
			xml.WriteStartElement("Frame");
			xml.WriteAttributeString("Type", "FDD");
			// A single letter is written here, and ConvertToDirection maps it back by its first
			// character.
			if(direction == Direction.Uplink) xml.WriteAttributeString("Link", "U");
			else xml.WriteAttributeString("Link", "D");
			
			// Both loops share i. The inner for advances it, so each outer pass opens a new
			// Subframe at the next unwritten slot; with FilledSlotCount 5 the subframes hold slots
			// 0-1, 2-3 and 4. Every Subframe gets the same CP value.
			int i = 0;
			while(i < FilledSlotCount)
			{
				// New subframe
				xml.WriteStartElement("Subframe");
				// CP
				if(CP == CyclicalPrefix.Normal)	xml.WriteAttributeString("CP", "N");
				else xml.WriteAttributeString("CP", "E");
				
				// Generate up to 2 slots
				int j = i + 2;
				// Stops after two slots or at FilledSlotCount, whichever comes first, so every
				// Subframe holds at least one Slot.
				for(; i < Math.Min(j, FilledSlotCount); i++)
				{
					xml.WriteStartElement("Slot");
					xml.WriteAttributeString("S", i.ToString(FormatProvider));
					
					// Write up to 2 payloads
					foreach(Payload payload in payloads)
					{
						// Every payload whose Slot matches is written, in list order. A payload
						// whose Slot is not below FilledSlotCount is not written at all.
						if(payload.Slot == i)
						{
							xml.WriteStartElement("Payload");
							xml.WriteAttributeString("ID", payload.ID.ToString(FormatProvider));
                            xml.WriteAttributeString("Source", payload.Source);

							// Write the RB string
							string rbs = "";
							// Only StartRB and EndRB are stored, so the full inclusive range is
							// written: 3 to 5 gives "3,4,5". CreateFromXML recovers 3 and 5
							// through ArrayMinimum and ArrayMaximum.
							for(int k = payload.StartRB; k <= payload.EndRB; k++)
							{
								rbs += k.ToString() + ",";
							}
							// Drops the comma that follows the last number.
							rbs = rbs.TrimEnd(",".ToCharArray());
							
							xml.WriteAttributeString("RBs", rbs);
							xml.WriteAttributeString("MT", payload.MT);
							// The payload power keeps two decimals here, and it is read back
							// with FormatProvider.
							xml.WriteAttributeString("PL", payload.PL.ToString("F2", FormatProvider));
							xml.WriteEndElement();
						}
					}
					
					// End slot
					xml.WriteEndElement();
				}
				
				// End Subframe
				xml.WriteEndElement();
			}
			
			// Close off frame
			xml.WriteEndElement();
			
			xml.WriteEndElement();
        }

        /// <summary>
        /// Sample frequency
        /// </summary>
        public override double SampleFrequency
        {
            get
            {
                return base.SampleFrequency;
            }
            set
            {
                base.SampleFrequency = value;
                // Recomputes Interpolation from the current BW, which replaces any L value loaded
                // from XML.
                Interpolation = (int)(SampleFrequency / FS);
            }
        }

        /// <summary>
        /// Convert a text string to an LTE carrier Direction (downlink = default)
        /// </summary>
        /// <param name="direction"></param>
        /// <returns></returns>
        static Direction ConvertToDirection(string direction)
        {
            // The test ignores case, so any text starting with u, including the "U" that
            // GenerateXML writes, means Uplink. Everything else, including "D", means Downlink.
            if (direction.ToLower() == "uplink" || direction.ToLower().StartsWith("u")) return Direction.Uplink;
            else return Direction.Downlink;
        }

        /// <summary>
        /// Parse a Carrier from an XmlReader
        /// </summary>
		public static SingleCarrierBase CreateFromXML(System.Xml.XmlReader xmltxt,
            double Fsamp, bool ShowRxGenerateControls, IFormatProvider FormatProvider)
		{
			// Read LTE element
			xmltxt.Read();
			
			// Get the name attribute
			string carr_name = xmltxt.GetAttribute("Name");
			int priority = 0;  // Not yet parsed
			// A bare name such as "C3" gives priority 3. Otherwise the text after the first dash
			// loses its first character, so "G1-C3" also gives 3. Convert.ToInt16 throws
			// FormatException if the rest is not a number.
			if(carr_name.StartsWith("C"))
			    priority = Convert.ToInt16(carr_name.Substring(1), FormatProvider);
			else
			{
				string [] name_comp = carr_name.Split('-');
				priority = Convert.ToInt16(name_comp[1].Substring(1), FormatProvider);
			}
			
			// BW and W are read while the reader is still on the LTE element, before
			// ReadStartElement moves past it.
			double bw = Common.ParseXMLfrequency(xmltxt.GetAttribute("BW"), FormatProvider);
			bool windowed = Convert.ToBoolean(xmltxt.GetAttribute("W"));
			
			// Read the LTE step
			xmltxt.ReadStartElement("LTE");
			
			// Read the Tx step
			double freq = Common.ParseXMLfrequency(xmltxt.GetAttribute("DesiredFreq"), FormatProvider);
			double power_level = Convert.ToDouble(xmltxt.GetAttribute("PL"), FormatProvider);
			int L = Convert.ToInt16(xmltxt.GetAttribute("L"), FormatProvider);
			bool sp = Convert.ToBoolean(xmltxt.GetAttribute("SP"));
			double tt = Convert.ToDouble(xmltxt.GetAttribute("TT"), FormatProvider);
            int FilledSlotCount = Convert.ToInt16(xmltxt.GetAttribute("FilledSlotCount"), FormatProvider);
			// Tx is always written empty, so ReadStartElement steps over it. A following Rx
			// element is skipped whole, and its settings are not loaded.
			xmltxt.ReadStartElement("Tx");
			if (xmltxt.Name == "Rx") xmltxt.Skip();

			string frame_type = xmltxt.GetAttribute("Type");
			// Read from Frame before ReadStartElement moves inside it.
			string link = xmltxt.GetAttribute("Link");

			Direction direction = ConvertToDirection(link);
			
			// The constructor derives Interpolation from the default BW. Setting BW afterwards
			// does not recompute it, and the stored L then replaces it.
			Carrier newCarrier = new Carrier(Fsamp, freq, power_level, priority, ShowRxGenerateControls, direction);
			newCarrier.BW = bw;
			// true loads as Yes and false as No, so Auto is never restored.
			newCarrier.Windowed = windowed ? eWindowedMode.Yes : eWindowedMode.No;
			newCarrier.Interpolation = L;
			newCarrier.SP = sp;
			newCarrier.TT = tt;
            newCarrier.FilledSlotCount = FilledSlotCount;
			
			// Read the frame
			xmltxt.ReadStartElement("Frame");
			
			// These loop tests check the current node's name without moving to content, so they
			// see the next element only when the reader is not left on whitespace.
			while(xmltxt.Name == "Subframe")
			{
				string CP = xmltxt.GetAttribute("CP");
                // Each Subframe overwrites the carrier's CP, so the last one read decides. Values
                // other than N and E leave CP unchanged.
                if (CP == "N") newCarrier.CP = CyclicalPrefix.Normal;
                else if (CP == "E") newCarrier.CP = CyclicalPrefix.Extended;
			
				xmltxt.ReadStartElement("Subframe");
				
				while(xmltxt.Name == "Slot")
				{
					int Slot = Convert.ToInt16(xmltxt.GetAttribute ("S"), FormatProvider);
					xmltxt.ReadStartElement("Slot");
					
					while(xmltxt.Name == "Payload")
					{
						int ID = Convert.ToInt16(xmltxt.GetAttribute("ID"), FormatProvider);
						int[] RBs = ConvertToArray(xmltxt.GetAttribute("RBs"));
						
						Payload newpayload = new Payload(ID, Slot, ArrayMinimum(RBs), ArrayMaximum(RBs));
						newpayload.Source = xmltxt.GetAttribute("Source");
                        newpayload.MT = xmltxt.GetAttribute("MT");
						// Read with FormatProvider, as GenerateXML wrote PL with
						// FormatProvider.
						newpayload.PL = Convert.ToDouble(xmltxt.GetAttribute("PL"), FormatProvider);
						newCarrier.payloads.Add(newpayload);
						
						// Payload elements carry only attributes, so ReadStartElement steps past
						// each one as an empty element.
						xmltxt.ReadStartElement ("Payload");
					}
					
					// A Slot with payloads ends with an end tag that is consumed here. A Slot
					// without payloads is written empty and was already stepped over, so nothing
					// is read.
					if(xmltxt.IsStartElement() == false && xmltxt.LocalName == "Slot")
						xmltxt.ReadEndElement ();
				}
				
				// Closes Subframe, which always has an end tag because each written Subframe holds
				// at least one Slot.
				xmltxt.ReadEndElement ();
			}
			// Closes Frame. This expects Frame to have content, which holds when FilledSlotCount
			// is at least 1.
			xmltxt.ReadEndElement ();

			// Close off LTE
			xmltxt.ReadEndElement();

			return newCarrier;
		}
		
		private static int ArrayMaximum(int[] RBs)
		{
			// Starting from int.MinValue lets any RB replace it. ConvertToArray always returns at
			// least one element, so a real RB is returned.
			int max = int.MinValue;
			foreach(int RB in RBs)
				if(RB > max) max = RB;
			return max;
		}
		
		private static int ArrayMinimum(int[] RBs)
		{
			int min = int.MaxValue;
			foreach(int RB in RBs)
				if(RB < min) min = RB;
			
			return min;
		}
		
		private static int[] ConvertToArray(string p)
		{
			// Splits on commas, so "3,4,5" gives {3, 4, 5}. Each piece is parsed with
			// Convert.ToInt16 under the current culture, and any piece that is not a whole number
			// throws FormatException.
			string [] vals = p.Split(',');
            int[] intvals = new int[vals.Length];
			for(int i = 0; i < vals.Length; i++)
			{
                intvals[i] = Convert.ToInt16(vals[i]);
			}
			return intvals;
		}

        /// <summary>
        /// Show the carrier's advanced properties
        /// </summary>
        /// <param name="owner"></param>
        public override void ShowAdvancedProperties(IWin32Window owner)
        {
            // The dialog receives this carrier, and ShowDialog blocks until it is closed.
            LTEAdvancedProperties props = new LTEAdvancedProperties(this, showRx);
            props.ShowDialog(owner);
        }

        internal List<Payload> Payloads
        {
            // Returns the field itself, so changes made through it alter what GenerateXML writes.
            get { return payloads; }
        }

        internal double FS
        {
            get
            {
                // Bandwidths are compared exactly: 1.4e6 gives 1.92e6, 5e6 gives 7.68e6 and 20e6
                // gives 30.72e6. Any other BW gives 0.
                if (BW == 1.4e6) return 1.92e6;
                else if (BW == 3e6) return 3.84e6;
                else if (BW == 5e6) return 7.68e6;
                else if (BW == 10e6) return 15.36e6;
                else if (BW == 15e6) return 23.04e6;
                else if (BW == 20e6) return 30.72e6;
                else return 0;
            }
        }

        /// <summary>
        /// Direction of carrier
        /// </summary>
        public Direction Direction
        {
            get { return direction; }
        }
    }
}
