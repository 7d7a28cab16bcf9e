/*
 * Adds IsDuplex to the base phase, for phases of standard frames.
 */
namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Interfaces.Sequencing
{
	public interface IStandardSpiFramePhase: ISpiFramePhase
	{
		bool IsDuplex { get; }
	}
}
