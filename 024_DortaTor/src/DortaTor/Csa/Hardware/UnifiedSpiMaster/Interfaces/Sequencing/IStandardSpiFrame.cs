/*
 * Standard frame builder: each phase setup also takes a read flag, and its phases expose IsDuplex
 * through IStandardSpiFramePhase.
 */
namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Interfaces.Sequencing
{
	public interface IStandardSpiFrame<T>: ISpiFrame<T, IStandardSpiFramePhase>
		where T : IStandardSpiFrame<T>
	{
		T SetupAddressPhase(byte[] address, int byteCount, bool read);
		T SetupCommandPhase(byte[] command, int byteCount, bool read);
		T SetupDummyPhase(int byteCount, bool read);
		T SetupDataPhase(int byteCount, bool read);
    }
}
