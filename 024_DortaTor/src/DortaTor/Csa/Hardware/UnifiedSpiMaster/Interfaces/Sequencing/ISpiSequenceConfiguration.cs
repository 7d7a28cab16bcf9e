/*
 * Settings a sequence carries: MOSI/SDIO control, the SPI clock and loop rates in hertz,
 * continuous clock, idle cycles per transfer, and the loop mode, update mode and count.
 */
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Interfaces.Sequencing
{
	public interface ISpiSequenceConfiguration
	{
		MosiControl MosiSdioControl { get; }
		double SpiClockRateHz { get; }
		double LoopFrequencyHz { get; }
		bool ContinuousClockEnable { get; }
		int IdleCyclesPerTransfer { get; }
		SequenceLoopMode LoopMode { get; }
		SequenceLoopUpdateMode LoopUpdateMode { get; }
		int LoopCount { get; }		
	}
}
