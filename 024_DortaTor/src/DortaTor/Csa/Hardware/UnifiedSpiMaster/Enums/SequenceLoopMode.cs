/*
 * Names how a frame sequence loops: not at all, by a loop count, or by repeating its last frame.
 */
namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums
{
	public enum SequenceLoopMode
	{
		None,
		UseLoopCount,
		RepeatLastFrame,
	}
}
