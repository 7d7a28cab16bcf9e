/*
 * Groups WiMAX carriers; it passes settings to the base class and always reports the name WiMAX.
 */
namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.WiMAX
{
	internal class CarrierGroup : CarrierGroupBase
	{
		public CarrierGroup(double CenterFrequency, double PowerLevel, int Priority) : 
			base(CenterFrequency, PowerLevel, Priority) { }
		
		public override string StandardName { get { return "WiMAX"; } }
	}
}
