/*
 * Base for every frame phase: whether the phase is enabled and how many bytes it holds.
 */
namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Interfaces.Sequencing
{
	public interface ISpiFramePhase
	{
		bool IsEnabled { get; }
		int ByteCount { get; }		
	}
}
