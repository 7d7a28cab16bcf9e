/*
 * Holds the settings of one carrier channel as a tree node: sample and center frequencies, power
 * level, priority and windowing mode. The center frequency is rounded down to a whole frequency
 * bin of a record of Length samples and stored in actual_freq, so setting either CenterFrequency
 * or Length recomputes it. Subclasses fill in the standard name, XML content and advanced-property
 * dialog through virtual members that do nothing here.
 */
using System;
using System.Text;
using DortaTor.Vector.AdvancedVectorGenerator;
using NationalInstruments.UI.WindowsForms;
using NationalInstruments.UI;
using System.Windows.Forms;
using System.IO;
using System.Xml;

namespace DortaTor.Vector.AdvancedVectorGenerator.CIFR
{
    public class SingleChannel : TreeNode
    {
        internal double sample_freq;
        internal double center_freq;
        internal double actual_freq;
        /// <summary>
        /// Starts at negative infinity until a value is assigned through ChannelPower.
        /// </summary>
        internal double channel_power = double.NegativeInfinity;
        double power_level;
        int priority;
        WindowedMode windowed;
        internal bool resampled;
        internal int length;
        internal int tx_l = 256;
        internal bool generateRx;
        internal bool auto_window;

        public SingleChannel(double sampleFrequency, double centerFrequency, double powerLevel, int priority)
        {
            sample_freq = sampleFrequency;
            center_freq = centerFrequency;
            // Not yet snapped to a bin; that happens once Length is set.
            actual_freq = centerFrequency;
            power_level = powerLevel;
            this.priority = priority;
        }

        public virtual string StandardName { get { return String.Empty; } }

        public virtual double SampleFrequency { get { return sample_freq; } set { sample_freq = value; } }

        /// <summary>
        /// Resets the actual frequency, then reassigns the current length so that the virtual
        /// Length setter snaps it again.
        /// </summary>
        public double CenterFrequency { get { return center_freq; } set { center_freq = value; this.actual_freq = this.center_freq; this.Length = this.length; } }

        public double ActualCenterFrequency { get { return actual_freq; } }

        public double PowerLevel { get { return power_level; } set { power_level = value; } }

        public double ChannelPower { get { return channel_power; } set { channel_power = value; } }

        public virtual int Priority { get { return priority; } set { priority = value; } }

        public string CarrierName { get { return "C" + priority.ToString(); } }

        public WindowedMode Windowed { get { return windowed; } set { windowed = value; } }

        public bool WindowingRecommended { get { return auto_window; } }

        public bool Resampled { get { return resampled; } }

        public virtual string GenerateXML()
        {
            // The overload writes into this buffer, and Flush must run before the bytes are read,
            // or buffered output would be missing from the string.
            MemoryStream strbuf = new MemoryStream();
            XmlWriter settings = new XmlTextWriter(strbuf, Encoding.ASCII);
            this.GenerateXML(settings);
            settings.Flush();
            return Encoding.ASCII.GetString(strbuf.ToArray());
        }
        public virtual void GenerateXML(XmlWriter xml)
        {
        }

        public virtual int Length
        {
            get { return length; }
            set
            {
                length = value;
                // For example, length 256, center 1.2345 and sample 10 give 31.6032, so k is 31
                // and the actual frequency is 31/256*10 = 1.2109375.
                int k = (int)Math.Floor(length * center_freq / sample_freq);
                this.actual_freq = (double)k / length * sample_freq;
            }
        }

        bool GenerateRx
        {
            get { return generateRx; }
            set { generateRx = value; }
        }

        public virtual void ShowAdvancedProperties(IWin32Window owner)
        {

        }
    }
}
