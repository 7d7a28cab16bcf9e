/*
 * Groups GSM carriers under a shared center frequency, power level and priority, kept by
 * CarrierGroupBase, and reports the standard name "GSM".
 */
namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.GSM
{
    /// <summary>
    /// GSM CarrierGroup
    /// </summary>
    class GSMCarrierGroup : CarrierGroupBase
    {
        public GSMCarrierGroup(double CenterFrequency, double PowerLevel, int Priority)
            : base(CenterFrequency, PowerLevel, Priority)
        {

        }

        /// <summary>
        /// StandardName
        /// </summary>
        public override string StandardName
        {
            get { return "GSM"; }
        }
    }
}
