/*
 * Enumerations for carrier property kinds and windowing; Automatic defers to auto_window.
 */
namespace DortaTor.Vector.AdvancedVectorGenerator
{
	public enum ePropertyType : int { CenterFrequency, PowerLevel }
	public enum eWindowedMode { Automatic, Yes, No }
}
