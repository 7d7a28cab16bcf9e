/*
 * Groups TD-SCDMA carriers under a shared center frequency, power level and priority, kept by
 * CarrierGroupBase, and reports the standard name "TDSCDMA".
 */
namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.TDSCDMA
{
    /// <summary>
    /// TD-SCDMA CarrierGroup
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
            get { return "TDSCDMA"; }
        }
    }
}
