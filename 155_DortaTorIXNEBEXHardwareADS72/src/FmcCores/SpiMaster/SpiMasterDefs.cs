namespace DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.SpiMaster
{
    /// <summary>
    /// Clock Phase
    /// </summary>
    public enum ClockPhase
    {
        /// <summary>
        /// Data is valid of the leading edge of clock
        /// </summary>
        LeadingEdge,

        /// <summary>
        /// Data is valid of the trailing edge of clock
        /// </summary>
        TrailingEdge,
    }

    /// <summary>
    /// Clock Polarity
    /// </summary>
    public enum ClockPolarity
    {
        /// <summary>
        /// Clock is low when idle
        /// </summary>
        Low,

        /// <summary>
        /// Clock is high when idle
        /// </summary>
        High,
    }

    /// <summary>
    /// Wire mode
    /// </summary>
    public enum WireMode
    {
        /// <summary>
        /// 4 wire mode
        /// </summary>
        FourWire,

        /// <summary>
        /// 3 wire mode
        /// </summary>
        ThreeWire,
    }

    /// <summary>
    /// MOSI control
    /// </summary>
    public enum MosiControl
    {
        /// <summary>
        /// Force MOSI low when idle
        /// </summary>
        ForceZero,

        /// <summary>
        /// Repeatedly output the last RD/WR data byte
        /// </summary>
        LastRdWrData,

        /// <summary>
        /// Set MOSI as tristate
        /// </summary>
        Tristate,
    }

    /// <summary>
    /// USPU Configurations
    /// </summary>
    public class UnifiedSpiConfiguration
    {
        /// <summary>
        /// ChipSelect index for the slave to contact
        /// </summary>
        public int CsIndex { get; set; }

        /// <summary>
        /// Spi clock rate in Hz
        /// </summary>
        public double SpiClockRateHz { get; set; }

        /// <summary>
        /// Keep generating clock between transfers
        /// </summary>
        public bool ContinuousClockEnable { get; set; }

        /// <summary>
        /// MOSI mode when idle
        /// </summary>
        public MosiControl MOSIControl { get; set; }

        /// <summary>
        /// Read back mode
        /// </summary>
        public bool RaldarenSpiReadBitEnable { get; set; }

        /// <summary>
        /// Clock Polarity
        /// </summary>
        public ClockPolarity Cpol { get; set; }

        /// <summary>
        /// Clock Phase
        /// </summary>
        public ClockPhase Cpha { get; set; }

        /// <summary>
        /// Wire Mode
        /// </summary>
        public WireMode WireMode { get; set; }
    }
}
