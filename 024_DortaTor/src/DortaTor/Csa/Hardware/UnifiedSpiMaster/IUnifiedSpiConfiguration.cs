/*
 * Describes one SPI setup: chip selects, clock rate, polarity, phase and wire mode, MOSI idle
 * behaviour, per-transfer write, read and idle counts, and byte reversal; only CsIndex is
 * settable.
 */
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster
{
    public interface IUnifiedSpiConfiguration
    {
        int CsIndex { get; set; }

        int[] CsIndexes { get; }

        double SpiClockRateHz { get; }

        bool ContinuousClockEnable { get; }

        MosiControl MOSIControl { get; }

        bool RaldarenSpiReadBitEnable { get; }

        ClockPolarity Cpol { get; }

        ClockPhase Cpha { get; }

        WireMode WireMode { get; }

        int WriteBytesPerTransfer { get; }

        int ReadBytesPerTransfer { get; }

        int IdleCyclesPerTransfer { get; }

        bool ReverseWordBytes { get; }
    }
}
