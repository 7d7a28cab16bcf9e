/*
 * A tree node for a carrier group that holds a centre frequency, a power level and a priority. The
 * priority also forms the display name, so priority 3 gives "G3". StandardName returns an empty
 * string unless a subclass overrides it.
 */
using System.Windows.Forms;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR
{
    class CarrierGroupBase : TreeNode
    {
        private double center_freq;
        private double power_level;
        private int priority;

        public CarrierGroupBase(double centerFrequency, double powerLevel, int priority)
        {
            this.center_freq = centerFrequency;
            this.power_level = powerLevel;
            this.priority = priority;
        }
        public double CenterFrequency
        {
            get { return this.center_freq; }
            set { this.center_freq = value; }
        }
        public double PowerLevel
        {
            get { return power_level; }
            set { this.power_level = value; }
        }
        public virtual string StandardName
        {
            get { return string.Empty; }
        }
        public int Priority
        {
            get { return priority; }
            set { this.priority = value; }
        }
        public string GroupName
        {
            get { return "G" + priority.ToString(); }
        }
    }
}
