/*
 * Extends the generic frame builder with phase setups that also take an SDIO width and a DDR flag.
 * Each returns T, the implementing frame type, so setup calls can be chained on the concrete
 * frame.
 */
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Interfaces.Sequencing
{
	public interface IEnhancedSpiFrame<T> : ISpiFrame<T, IEnhancedSpiFramePhase>
		where T : IEnhancedSpiFrame<T>
	{
		T SetupAddressPhase(byte[] address, int byteCount, WireMode sdioWidth, bool ddrMode);
		T SetupCommandPhase(byte[] command, int byteCount, WireMode sdioWidth, bool ddrMode);
		T SetupDummyPhase(int byteCount, WireMode sdioWidth, bool ddrMode);
		T SetupDataPhase(int byteCount, WireMode sdioWidth, bool ddrMode);
	}
}
