/*
 * Models one LTE carrier: its bandwidth, frame timing options, cyclic prefix, link direction and a
 * list of payloads, each tied to a slot and a range of resource blocks. The sample rate FS follows
 * from BW, and Interpolation is recomputed as the sample frequency divided by FS whenever the
 * sample frequency is set. CreateFromXML and GenerateXML handle the same nesting of LTE, Tx,
 * optional Rx, Frame, Subframe, Slot and Payload elements. Payload resource blocks are written as
 * an explicit comma list and read back as their minimum and maximum. When the carrier has a parent
 * group, the group name is prefixed to the carrier name, and the loader takes the part after the
 * dash.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

using DortaTor.Vector;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.LTE
{
    public class LTECarrier : SingleCarrierBase
    {
        /// <summary>
        /// Handed to LTEAdvancedProperties each time that dialog is opened.
        /// </summary>
        private bool showRx = false;

        internal List<Payload> Payloads { get; } = new List<Payload>();
        internal double BW { get; set; } = 5e6;
        internal double TT { get; set; } = 4.166666666666667e-6;
        internal bool SP { get; set; } = true;
        internal int FilledSlotCount { get; set; } = 4;
        internal string rx_rfn { get; set; } = @"Ref-files/CO.bin";

        public LTECarrier( double sampleFrequency, double centerFrequency, double powerLevel, int priority, bool showRxGenerateControls, Direction direction ) : base( sampleFrequency, centerFrequency, powerLevel, priority )
        {
            showRx = showRxGenerateControls;
            // Computed with the default BW of 5 MHz, so FS is 7.68e6; a sample frequency of
            // 30.72e6 gives 4, and the int cast truncates, so 20e6 gives 2.
            Interpolation = ( int )( sampleFrequency / FS );
            Direction = direction;
        }

        public override string StandardName { get { return $"LTE {Direction.ToString()}"; } }

        public override double SampleFrequency
        {
            get { return base.SampleFrequency; }
            set
            {
                base.SampleFrequency = value;
                // Changing BW does not run this, so after a bandwidth change the interpolation
                // stays as it was until the sample frequency is set again.
                Interpolation = ( int )( SampleFrequency / FS );
            }
        }

        public Direction Direction { get; }

        /// <summary>
        /// Maps each supported bandwidth to its sample rate by exact comparison; for example, a BW
        /// of 10e6 gives 15.36e6, and any other bandwidth returns 0.
        /// </summary>
        internal double FS
        {
            get
            {
                if( BW == 1.4e6 )
                    return 1.92e6;
                if( BW == 3e6 )
                    return 3.84e6;
                if( BW == 5e6 )
                    return 7.68e6;
                if( BW == 10e6 )
                    return 15.36e6;
                if( BW == 15e6 )
                    return 23.04e6;
                if( BW == 20e6 )
                    return 30.72e6;
                return 0;
            }
        }

        /// <summary>
        /// The loader sets this from the CP attribute of the last Subframe; GenerateXML writes it
        /// on every subframe.
        /// </summary>
        internal CyclicalPrefix CP { get; set; }

        internal double rx_tune { get; set; }

        internal bool demodulation_enable { get; set; }

        public static SingleCarrierBase CreateFromXML( XmlReader xmltxt, double fsamp, bool showRxGenerateControls, IFormatProvider formatProvider )
        {
            // Moves onto the LTE element so its Name, BW and W attributes can be read before
            // entering it.
            xmltxt.Read();
            string name = xmltxt.GetAttribute( "Name" );
            int index = 0;
            // A plain name such as "C2" gives 2; a grouped name such as "G1-C2", which GenerateXML
            // writes when the carrier has a parent, is split at the dash and its second part gives
            // 2.
            if( name.StartsWith( "C", StringComparison.OrdinalIgnoreCase ) )
            {
                index = Convert.ToInt16( name.Substring( 1 ), formatProvider );
            }
            else
            {
                index = Convert.ToInt16( name.Split( '-' )[1].Substring( 1 ), formatProvider );
            }
            double BW = Common.ParseXMLfrequency( xmltxt.GetAttribute( "BW" ), formatProvider );
            // W holds "true" or "false"; Convert.ToBoolean ignores case.
            bool windowed = Convert.ToBoolean( xmltxt.GetAttribute( "W" ) );

            xmltxt.ReadStartElement( "LTE" );
            // These attributes come from Tx; DesiredFreq, the requested center frequency, is used
            // rather than Freq.
            double frequency = Common.ParseXMLfrequency( xmltxt.GetAttribute( "DesiredFreq" ), formatProvider );
            double power_level = Convert.ToDouble( xmltxt.GetAttribute( "PL" ), formatProvider );
            int interpolation = Convert.ToInt16( xmltxt.GetAttribute( "L" ), formatProvider );
            bool sp = Convert.ToBoolean( xmltxt.GetAttribute( "SP" ) );
            double tt = Convert.ToDouble( xmltxt.GetAttribute( "TT" ), formatProvider );
            int filled_slots = Convert.ToInt16( xmltxt.GetAttribute( "FilledSlotCount" ), formatProvider );
            xmltxt.ReadStartElement( "Tx" );
            // Rx is written only when receive generation is on, and its contents are skipped here,
            // leaving the reader on Frame, whose Link attribute gives the direction.
            if( xmltxt.IsStartElement( "Rx" ) )
                xmltxt.Skip();
            xmltxt.GetAttribute( "Type" );
            Direction direction = ConvertToDirection( xmltxt.GetAttribute( "Link" ) );

            // The object initializer runs after the constructor, so the Interpolation read from L
            // replaces the value the constructor derived from the default bandwidth.
            LTECarrier c = new LTECarrier( fsamp, frequency, power_level, index, showRxGenerateControls, direction )
            {
                BW = BW,
                Windowed = windowed ? eWindowedMode.Yes : eWindowedMode.No,
                Interpolation = interpolation,
                SP = sp,
                TT = tt,
                FilledSlotCount = filled_slots
            };

            // Checked before ReadStartElement moves on, because an empty Frame element has no end
            // tag to consume later.
            bool frameIsEmpty = xmltxt.IsStartElement( "Frame" ) && xmltxt.IsEmptyElement;
            xmltxt.ReadStartElement( "Frame" );
            while( xmltxt.Name == "Subframe" )
            {
                string cp = xmltxt.GetAttribute( "CP" );
                // Each Subframe overwrites CP, so the last subframe decides it; a value other than
                // N or E leaves CP as it was.
                if( cp == "N" )
                {
                    c.CP = CyclicalPrefix.Normal;
                }
                else if( cp == "E" )
                {
                    c.CP = CyclicalPrefix.Extended;
                }

                xmltxt.ReadStartElement( "Subframe" );
                while( xmltxt.Name == "Slot" )
                {
                    int slot = Convert.ToInt16( xmltxt.GetAttribute( "S" ), formatProvider );
                    xmltxt.ReadStartElement( "Slot" );
                    while( xmltxt.Name == "Payload" )
                    {
                        var id = Convert.ToInt16( xmltxt.GetAttribute( "ID" ), formatProvider );
                        int[] rbs = ConvertToArray( xmltxt.GetAttribute( "RBs" ) );
                        // The RB list is reduced to its smallest and largest entries and passed
                        // with the slot; for example, "3,5,4" gives 3 and 5.
                        var temp_payload = new Payload( id, slot, ArrayMinimum( rbs ), ArrayMaximum( rbs ) );
                        temp_payload.Source = xmltxt.GetAttribute( "Source" );
                        temp_payload.MT = xmltxt.GetAttribute( "MT" );
                        temp_payload.PL = Convert.ToDouble( xmltxt.GetAttribute( "PL" ), formatProvider );
                        c.Payloads.Add( temp_payload );
                        // Payload elements carry only attributes, so ReadStartElement alone steps
                        // past each one.
                        xmltxt.ReadStartElement( "Payload" );
                    }
                    // A Slot without payloads is written as an empty element and has no end tag,
                    // so an end tag is consumed only when the reader is actually on one.
                    if( !xmltxt.IsStartElement() && xmltxt.LocalName == "Slot" )
                        xmltxt.ReadEndElement();
                }
                // Closes the Subframe; the calls after the loop then close Frame, unless it was
                // empty, and LTE.
                xmltxt.ReadEndElement();
            }
            if( !frameIsEmpty )
                xmltxt.ReadEndElement();
            xmltxt.ReadEndElement();
            return c;
        }

        public override void GenerateXML( XmlWriter xml, IFormatProvider formatProvider )
        {
            xml.WriteStartElement( "LTE" );
            if( Parent == null )
            {
                xml.WriteAttributeString( "Name", CarrierName );
            }
            else
            {
                xml.WriteAttributeString( "Name", ( Parent as CarrierGroupBase ).GroupName + "-" + CarrierName );
            }
            xml.WriteAttributeString( "BW", BW.ToString( formatProvider ) + "*Hz" );
            // Automatic mode writes true only when auto_window is set.
            if( ( Windowed == eWindowedMode.Yes ) || ( ( Windowed == eWindowedMode.Automatic ) && auto_window ) )
            {
                xml.WriteAttributeString( "W", "true" );
            }
            else
            {
                xml.WriteAttributeString( "W", "false" );
            }
            xml.WriteStartElement( "Tx" );
            // Both frequencies are written, but the loader uses only DesiredFreq.
            xml.WriteAttributeString( "DesiredFreq", center_freq.ToString( "F1", formatProvider ) + "*Hz" );
            xml.WriteAttributeString( "Freq", actual_freq.ToString( "F1", formatProvider ) + "*Hz" );
            xml.WriteAttributeString( "PL", PowerLevel.ToString( formatProvider ) );
            // Alpha is always written as 0.16 for every carrier, and the loader does not read it.
            xml.WriteAttributeString( "Alpha", "0.16" );
            xml.WriteAttributeString( "L", Interpolation.ToString( formatProvider ) );
            xml.WriteAttributeString( "SP", SP.ToString( formatProvider ) );
            // The e16 format keeps 17 significant digits, enough to read back the same double.
            xml.WriteAttributeString( "TT", TT.ToString( "e16", formatProvider ) );
            xml.WriteAttributeString( "FilledSlotCount", FilledSlotCount.ToString( formatProvider ) );
            xml.WriteEndElement();
            if( generateRx )
            {
                xml.WriteStartElement( "Rx" );
                xml.WriteAttributeString( "RFn", rx_rfn );
                xml.WriteAttributeString( "Tune", rx_tune.ToString( "F1" ) + "*Hz" );
                xml.WriteAttributeString( "DE", demodulation_enable.ToString() );
                xml.WriteEndElement(); // RX
            }
            xml.WriteStartElement( "Frame" );
            xml.WriteAttributeString( "Type", "FDD" );
            // Uplink is written as U, which ConvertToDirection maps back to uplink.
            if( Direction == Direction.Uplink )
            {
                xml.WriteAttributeString( "Link", "U" );
            }
            else
            {
                xml.WriteAttributeString( "Link", "D" );
            }
            // i counts slots and is advanced inside the inner loop, so each Subframe holds up to
            // two slots; with FilledSlotCount 3, the first subframe gets slots 0 and 1 and the
            // second gets slot 2, and a count of 0 writes an empty Frame.
            for( int i = 0; i < FilledSlotCount; )
            {
                xml.WriteStartElement( "Subframe" );
                if( CP == CyclicalPrefix.Normal )
                {
                    xml.WriteAttributeString( "CP", "N" );
                }
                else
                {
                    xml.WriteAttributeString( "CP", "E" );
                }
                for( int slot = i, slotLimit = i + 2; slot < Math.Min( slotLimit, FilledSlotCount ); slot++ )
                {
                    xml.WriteStartElement( "Slot" );
                    xml.WriteAttributeString( "S", i.ToString( formatProvider ) );
                    foreach( var payload in Payloads )
                    {
                        // Payloads whose slot is not below FilledSlotCount are not written.
                        if( payload.Slot == i )
                        {
                            xml.WriteStartElement( "Payload" );
                            xml.WriteAttributeString( "ID", payload.ID.ToString( formatProvider ) );
                            xml.WriteAttributeString( "Source", payload.Source );
                            string RBs = string.Empty;
                            // Expands the stored range into the explicit list that the loader
                            // reduces again; StartRB 2 and EndRB 4 give "2,3,4".
                            for( int j = payload.StartRB; j <= payload.EndRB; j++ )
                            {
                                RBs += j.ToString() + ",";
                            }
                            RBs = RBs.TrimEnd( ',' );
                            xml.WriteAttributeString( "RBs", RBs );
                            xml.WriteAttributeString( "MT", payload.MT );
                            xml.WriteAttributeString( "PL", payload.PL.ToString( "F2", formatProvider ) );
                            xml.WriteEndElement(); // Payload
                        }
                    }
                    xml.WriteEndElement(); // Slot
                    i++;
                }
                xml.WriteEndElement(); // SubFrame
            }
            xml.WriteEndElement(); // Frame
            xml.WriteEndElement(); // LTE
        }

        public override void ShowAdvancedProperties( IWin32Window owner )
        {
            using( var form = new LTEAdvancedProperties( this, showRx ) )
                form.ShowDialog( owner );
        }

        private static Direction ConvertToDirection( string direction )
        {
            // Matches "uplink" or any value starting with u in either case; every other value,
            // including "D", means downlink.
            if( direction.ToLowerInvariant() == "uplink" || direction.ToLowerInvariant().StartsWith( "u", StringComparison.OrdinalIgnoreCase ) )
            {
                return Direction.Uplink;
            }
            else
            {
                return Direction.Downlink;
            }
        }

        /// <summary>
        /// An empty array would return Int32.MinValue here and Int32.MaxValue from ArrayMinimum,
        /// but ConvertToArray always yields at least one element.
        /// </summary>
        private static int ArrayMaximum( int[] rBs )
        {
            int max = Int32.MinValue;
            foreach( var i in rBs )
            {
                if( i > max )
                    max = i;
            }
            return max;
        }

        private static int ArrayMinimum( int[] rBs )
        {
            int min = Int32.MaxValue;
            foreach( var i in rBs )
            {
                if( i < min )
                    min = i;
            }
            return min;
        }

        private static int[] ConvertToArray( string p )
        {
            // Text without commas gives a single element; ToInt16 throws on an empty or
            // non-numeric entry and parses with the current culture.
            string[] v = p.Split( ',' );
            int[] retvar = new int[v.Length];
            for( int i = 0; i < v.Length; i++ )
            {
                retvar[i] = Convert.ToInt16( v[i] );
            }
            return retvar;
        }
    }
}
