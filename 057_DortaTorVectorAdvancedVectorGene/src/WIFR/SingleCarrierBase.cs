/*
 * Models one carrier as a tree node that carries sample rate, requested centre frequency, power,
 * priority and windowing choice. It also holds an actual centre frequency snapped to the frequency
 * grid of a record Length samples long. Setting CenterFrequency re-runs the Length setter, so the
 * actual frequency is refreshed whenever either of those two changes, but a change to
 * SampleFrequency does not refresh it. The string form of GenerateXML writes through the XmlWriter
 * overload, which does nothing here, so the base class yields an empty string.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR
{
    public class SingleCarrierBase : TreeNode
    {
        internal double sample_freq;
        internal double center_freq;
        internal double actual_freq;
        private double power_level;
        private int priority;
        private eWindowedMode windowed;
        internal bool resampled;
        internal int length;
        internal bool generateRx;
        internal bool auto_window = false;
        private int tx_l;

        public SingleCarrierBase(double sampleFrequency, double centerFrequency, double powerLevel, int priority)
        {
            this.sample_freq = sampleFrequency;
            this.center_freq = centerFrequency;
            this.power_level = powerLevel;
            this.priority = priority;
        }
        public virtual string StandardName
        {
            get { return string.Empty; }
        }
        public virtual double SampleFrequency
        {
            get { return sample_freq; }
            set { this.sample_freq = value; }
        }
        public double CenterFrequency
        {
            get { return center_freq; }
            set
            {
                center_freq = value;
                this.Length = this.length;
            }
        }

        public double ActualCenterFrequency
        {
            get { return actual_freq; }
        }
        public double PowerLevel
        {
            get { return power_level; }
            set { this.power_level = value; }
        }
        public virtual int Priority
        {
            get { return priority; }
            set { this.priority = value; }
        }
        /// <summary>
        /// Display name built from the priority, so priority 2 gives "C2".
        /// </summary>
        public string CarrierName
        {
            get { return "C" + priority.ToString(); }
        }
        public eWindowedMode Windowed
        {
            get { return windowed; }
            set { windowed = value; }
        }
        public bool WindowingRecommended
        {
            get { return this.auto_window; }
        }
        public bool Resampled
        {
            get { return resampled; }
        }
        public virtual string GenerateXML(IFormatProvider formatProvider)
        {
            var ms = new System.IO.MemoryStream();
            var xml = new XmlTextWriter(ms, Encoding.ASCII);

            this.GenerateXML(xml, formatProvider);
            // Flush pushes buffered output into the stream before its bytes are read and decoded
            // as ASCII.
            xml.Flush();

            return Encoding.ASCII.GetString(ms.ToArray());
        }
        public virtual void GenerateXML(XmlWriter xml, IFormatProvider formatProvider)
        {
        }
        public virtual int Length
        {
            get { return length; }
            set
            {
                length = value;
                // Snaps down to the grid spacing sample_freq / length. With length 1000 and
                // sample_freq 100 MHz the spacing is 100 kHz, so a centre of 10.05 MHz gives bin
                // 100 (Math.Floor of 100.5) and an actual frequency of 10.0 MHz. Floor moves
                // negative values further down, so −100.5 becomes −101.
                var thisCarr = (int)(Math.Floor(length * center_freq / sample_freq));
                actual_freq = thisCarr / (double)length * sample_freq;
            }
        }

        private bool GenerateRx
        {
            get { return generateRx; }
            set { this.generateRx = value; }
        }
        public virtual void ShowAdvancedProperties(IWin32Window owner)
        {
        }
        internal int Interpolation
        {
            get { return this.tx_l; }
            set { this.tx_l = value; }
        }
        /// <summary>
        /// Automatic has the value 0, so a new carrier's windowed field starts as Automatic.
        /// </summary>
        public enum eWindowedMode : int
        {
            Automatic = 0,
            Yes,
            No
        }
    }
}
