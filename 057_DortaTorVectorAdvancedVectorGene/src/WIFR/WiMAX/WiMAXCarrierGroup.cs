/*
 * Represents a group of WiMAX carriers. It passes frequency, power and priority straight to
 * CarrierGroupBase and always reports "WiMAX" as its standard name.
 */
namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.WiMAX
{
    internal class WiMAXCarrierGroup : CarrierGroupBase
    {

        public WiMAXCarrierGroup(double centerFrequency, double powerLevel, int priority)
            : base(centerFrequency, powerLevel, priority)
        {

        }

        public override string StandardName
        {
            get { return "WiMAX"; }
        }
    }
}
