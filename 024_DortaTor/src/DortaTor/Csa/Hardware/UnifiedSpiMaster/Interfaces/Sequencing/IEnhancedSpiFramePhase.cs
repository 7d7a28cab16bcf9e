/*
 * Adds the SDIO width and DDR flag that enhanced frame setups take for each phase.
 */
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Interfaces.Sequencing
{
	public interface IEnhancedSpiFramePhase: ISpiFramePhase
	{
		WireMode SdioWidth { get; }
		bool DdrMode { get; }
	}
}
