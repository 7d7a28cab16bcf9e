/*
 * Groups LTE carriers under a shared center frequency, power level and priority, kept by
 * CarrierGroupBase, and reports the standard name "LTE".
 */
namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.LTE
{
    /// <summary>
    /// LTE carrier group
    /// </summary>
    class CarrierGroup : CarrierGroupBase
    {
        public CarrierGroup(double CenterFrequency, double PowerLevel, int Priority)
            : base(CenterFrequency, PowerLevel, Priority)
        {

        }

        /// <summary>
        /// StandardName
        /// </summary>
        public override string StandardName
        {
            get { return "LTE"; }
        }
    }
}
