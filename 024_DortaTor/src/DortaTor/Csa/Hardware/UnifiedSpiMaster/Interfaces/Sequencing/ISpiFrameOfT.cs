/*
 * Generic frame builder over ISpiFrame. The new phase properties narrow each phase to TPhase, and
 * every setup method returns T, the implementing frame type, so calls chain. Because TPhase is
 * covariant, a frame can be used where a more basic phase type is expected. In the longer Setup
 * overload, waitTxValid defaults to false.
 */
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Interfaces.Sequencing
{
	public interface ISpiFrame<T, out TPhase> : ISpiFrame
		where T : ISpiFrame<T, TPhase>
		where TPhase: ISpiFramePhase
	{
		new TPhase AddressPhase { get; }
		new TPhase CommandPhase { get; }
		new TPhase DummyPhase { get; }
		new TPhase DataPhase { get; }

		T SetupAddressPhase(byte[] address, int byteCount);
		T SetupCommandPhase(byte[] command, int byteCount);
		T SetupDummyPhase(int byteCount);
		T SetupDataPhase(int byteCount);

		T SetupSpi(int csIndex, ClockPhase phase, ClockPolarity polarity);
		T Setup(bool isRead, bool isLast);
		T Setup(bool isRead, bool isLast, bool enableSclksAfterFrame, bool waitTxValid = false);
	}
}
