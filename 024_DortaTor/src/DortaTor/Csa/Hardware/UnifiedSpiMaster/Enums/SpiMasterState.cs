/*
 * Nine SPI master states, from caching registers through configuration, transfers and operations,
 * with implicit values 0 to 8 in the order declared.
 */
namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums
{
	public enum SpiMasterState
	{
		CachingRegisters,
		ConfigureStarted,
		ConfigureComplete,
		TransfersStarting,
		FinalTransfersStarting,
		TransfersInProgress,
		TransfersCompleted,
		OperationsStarting,
		OperationsCompleted
	}
}
