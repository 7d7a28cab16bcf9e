/*
 * Holds the point-to-point settings of one channel and moves them to and from XML. The constructor
 * takes the rate, bandwidth, modulation type, filter alpha and interpolation. Fields such as the
 * symbol count and data source keep their defaults until CreateFromXML sets them after
 * construction. GenerateXML writes a single Channel element. CreateFromXML walks a nested PtP, Tx
 * and Frame structure with one reader, taking attributes from whichever element the reader is on
 * at that moment. ShowAdvancedProperties opens a modal PtPProperties dialog on this instance.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;

using DortaTor.Vector;
using DortaTor.Vector.AdvancedVectorGenerator.CIFR;

namespace DortaTor.Vector.AdvancedVectorGenerator.Point_to_Point
{
    public class PtPChannel : SingleChannel
    {
        internal int nsym = 2048;
        internal double baud = 50e6;
        internal double bandwidth = 56e6;
        internal double tx_alpha = 0.12;
        internal int rx_users;
        internal double rx_tune;
        internal bool demodulation_enable;
        internal string rx_rfn = @"Ref_files/C0.bin";
        internal string mt = "64QAM";
        internal string source = "Rand";
        internal int interpolation = 4;

        /// <summary>
        /// modulationRate is stored as baud; nsym, source and the receive fields are not set here.
        /// </summary>
        public PtPChannel( double sampleFrequency, double centerFrequency, double powerLevel, int priority, double bandwidth, double modulationRate, int interpolation, string mt, double alpha ) : base( sampleFrequency, centerFrequency, powerLevel, priority )
        {
            baud = modulationRate;
            this.bandwidth = bandwidth;
            this.mt = mt;
            tx_alpha = alpha;
            this.interpolation = interpolation;
        }

        public override string StandardName { get { return "Point to Point"; } }

        public override void GenerateXML( XmlWriter xml )
        {
            xml.WriteStartElement( "Channel" );
            // Writes the actual LO frequency, not the requested center frequency; numbers here use
            // the invariant culture, as the loader reads them.
            xml.WriteAttributeString( "LO", actual_freq.ToString( "F6", CultureInfo.InvariantCulture ) + "*Hz" );
            xml.WriteAttributeString( "MT", mt );
            xml.WriteAttributeString( "L", interpolation.ToString() );
            xml.WriteAttributeString( "Source", source );
            xml.WriteAttributeString( "PL", PowerLevel.ToString( CultureInfo.InvariantCulture ) );
            xml.WriteEndElement();
        }

        public override void ShowAdvancedProperties( IWin32Window owner )
        {
            using( var form = new PtPProperties( this ) )
                form.ShowDialog( owner );
        }

        public static SingleChannel CreateFromXML( XmlReader xmltxt, double fsamp, IFormatProvider formatProvider )
        {
            // Moves onto the first element, whose Name, Nsym, Baud and Bandwidth attributes are
            // read next; ReadStartElement then requires that element to be named PtP.
            xmltxt.Read();
            // The first character of Name is dropped, so "C3" gives index 3, which becomes the
            // channel's priority; Convert.ToInt16 throws on values outside the Int16 range.
            int index = Convert.ToInt16( xmltxt.GetAttribute( "Name" ).Substring( 1 ), formatProvider );
            // Nsym is parsed here and applied to the channel once it is created.
            int nSym = Convert.ToInt16( xmltxt.GetAttribute( "Nsym" ), formatProvider );
            double baud = Common.ParseXMLfrequency( xmltxt.GetAttribute( "Baud" ), formatProvider );
            double bandwidth = Common.ParseXMLfrequency( xmltxt.GetAttribute( "Bandwidth" ), formatProvider );

            xmltxt.ReadStartElement( "PtP" );
            // After ReadStartElement("PtP") the reader is on Tx, so Freq, L, PL and Alpha come
            // from Tx.
            double frequency = Common.ParseXMLfrequency( xmltxt.GetAttribute( "Freq" ), formatProvider );
            int interpolation = Convert.ToInt16( xmltxt.GetAttribute( "L" ), formatProvider );
            double power_level = Convert.ToDouble( xmltxt.GetAttribute( "PL" ), formatProvider );
            double alpha = Convert.ToDouble( xmltxt.GetAttribute( "Alpha" ), formatProvider );
            xmltxt.ReadStartElement( "Tx" );
            xmltxt.ReadStartElement( "Frame" );
            // ReadStartElement("Frame") has already moved past Frame, so MT, Source and LO are
            // read from Frame's first child element.
            string mt = xmltxt.GetAttribute( "MT" );
            // Source is read here and applied to the channel once it is created.
            string source = xmltxt.GetAttribute( "Source" );
            // Tx carries Freq as 0; the channel's own frequency is its LO.
            frequency = Common.ParseXMLfrequency( xmltxt.GetAttribute( "LO" ), formatProvider );
            PtPChannel c = new PtPChannel( fsamp, frequency, power_level, index, bandwidth, baud, interpolation, mt, alpha );
            c.nsym = nSym;
            c.source = source;
            // Steps over that child element so the following ReadEndElement calls meet the end
            // tags of Frame and Tx; PtP's own end tag is left for the caller.
            xmltxt.Read();
            xmltxt.ReadEndElement(); // Frame
            xmltxt.ReadEndElement(); // Tx

            return c;
        }

        /// <summary>
        /// Exposes the interpolation factor that GenerateXML writes as the L attribute.
        /// </summary>
        public int Interpolation
        {
            get { return interpolation; }
            set { interpolation = value; }
        }
    }
}
