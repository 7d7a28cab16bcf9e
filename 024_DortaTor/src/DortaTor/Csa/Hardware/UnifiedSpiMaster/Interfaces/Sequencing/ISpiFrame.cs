/*
 * Read-only view of one SPI frame: its chip-select index, four phases, clock phase and polarity,
 * read and last flags, clocking flags, and address and command bytes. Formatters and sequences
 * accept frames through this non-generic interface, so standard and enhanced frames can be mixed
 * in one call.
 */
using System.Collections.Generic;
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Interfaces.Sequencing
{
	public interface ISpiFrame
	{
		int CSIndex { get; }
		ISpiFramePhase AddressPhase { get; }
		ISpiFramePhase CommandPhase { get; }
		ISpiFramePhase DummyPhase { get; }
		ISpiFramePhase DataPhase { get; }
		bool IsLast { get; }
		bool IsRead { get; }
		bool IsStandard { get; }

		ClockPhase Phase { get; }
		
		ClockPolarity Polarity { get; }

    	bool EnableSclksAfterFrame { get; }
    	
		bool WaitTxValid { get; }

		IEnumerable<byte> AddressBytes { get; }
        IEnumerable<byte> CommandBytes { get; }
	}
}
