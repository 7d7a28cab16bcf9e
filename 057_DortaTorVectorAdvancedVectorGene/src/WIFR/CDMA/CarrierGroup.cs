/*
 * Groups CDMA carriers of one type. The stored type only sets the reported name: WCDMA, or
 * otherwise CDMA2k.
 */
namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.CDMA
{
	internal class CarrierGroup : CarrierGroupBase
	{
		internal CDMAType cdma_type;
		public CarrierGroup(CDMAType CDMAType, double CenterFrequency, double PowerLevel, int Priority) : 
			base(CenterFrequency, PowerLevel, Priority)
		{
			cdma_type = CDMAType;
		}

		public override string StandardName { get { if (this.cdma_type == CDMAType.WCDMA) return "WCDMA"; else return "CDMA2k"; } }
	}
}
