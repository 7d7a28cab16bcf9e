/*
 * Carrier group for TDSCDMA carriers that only supplies the standard name; TDSCDMACarrier reads
 * its GroupName when writing names.
 */
namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.TDSCDMA
{
    class TDSCDMACarrierGroup : CarrierGroupBase
    {
        public TDSCDMACarrierGroup(double centerFrequency, double powerLevel, int priority)
            : base(centerFrequency,powerLevel,priority)
        {
        }
        public override string StandardName
        {
            get { return "TDSCDMA"; }
        }
    }
}
