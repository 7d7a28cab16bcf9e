/*
 * A WCDMA or CDMA2k carrier group that keeps its type for the standard name. A CDMACarrier inside
 * it writes the group name as a prefix to its own name.
 */
namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.CDMA
{
    internal class CDMACarrierGroup : CarrierGroupBase
    {
        internal CDMAType cdma_type;

        public CDMACarrierGroup(CDMAType cDMAType, double centerFrequency, double powerLevel, int priority)
            : base(centerFrequency, powerLevel, priority)
        {
            cdma_type = cDMAType;
        }

        /// <summary>
        /// Any type other than WCDMA is reported as CDMA2k.
        /// </summary>
        public override string StandardName { get { return cdma_type == CDMAType.WCDMA ? "WCDMA" : "CDMA2k"; } }
    }
}
