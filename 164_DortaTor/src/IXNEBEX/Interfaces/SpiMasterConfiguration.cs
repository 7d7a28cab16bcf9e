namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// An enumerated type for control over the "idle" (not toggling) state of the MOSI wire when not writing data to the slave.
    /// </summary>
    public enum MosiControl
    {
        /// <summary>
        /// Do not toggle; outputs a zero.
        /// </summary>
        ForceZero,

        /// <summary>
        /// Maintain the last written bit.
        /// </summary>
        LastRdWrData,

        /// <summary>
        /// Set as an input, allowing other slaves' data to pass through.
        /// </summary>
        Tristate
    }

    /// <summary>
    /// An enumerated type for the clock polarity (CPOL) of the master.
    /// </summary>
    public enum ClockPolarity
    {
        /// <summary>
        /// CPOL = 0
        /// </summary>
        Low,

        /// <summary>
        /// CPOL = 1
        /// </summary>
        High
    }

    /// <summary>
    /// An enumerated type for the clock phase (CPHA) of the master.
    /// </summary>
    public enum ClockPhase
    {
        /// <summary>
        /// CPHA = 0
        /// </summary>
        LeadingEdge,

        /// <summary>
        /// CPHA = 1
        /// </summary>
        TrailingEdge
    }

    /// <summary>
    /// An enumerated type for the wire mode of the SPI. Option exists for three-wire (write-only).
    /// </summary>
    public enum WireModeConfig
    {
        /// <summary>
        /// The order is part of the contract: FourWire is the default value of a new
        /// SpiMasterConfiguration, so reordering these members changes the wire mode of every
        /// configuration that never sets WireMode.
        /// </summary>
        FourWire,
        /// <summary>
        /// Three-wire mode is write-only, so reads through a master configured this way are not
        /// expected to return slave data.
        /// </summary>
        ThreeWire
    }

    /// <summary>
    /// A structure containing all necessary information to configure an SPI master.
    /// </summary>
    public class SpiMasterConfiguration
    {
        /// <summary>
        /// The chip select index to latch the data. 0 through (interface dependent).
        /// </summary>
        public int CsIndex { get; set; }

        /// <summary>
        /// The SPI clock's rate, in hertz.
        /// </summary>
        public double SpiClockRateHz { get; set; }

        /// <summary>
        /// Configure the clock to run continuously between transactions (<c>true</c>) or to return to the idle state (<c>false</c>).
        /// </summary>
        public bool ContinuousClockEnable { get; set; }

        /// <summary>
        /// The setting for the master out/slave in (MOSI) line's state between transactions.
        /// </summary>
        public MosiControl MOSIControl { get; set; }

        /// <summary>
        /// Enable resetting the read bit just in time for the next write.
        /// </summary>
        public bool RaldarenSpiReadBitEnable { get; set; }

        /// <summary>
        /// SPI clock polarity.
        /// </summary>
        public ClockPolarity Cpol { get; set; }

        /// <summary>
        /// SPI clock phase.
        /// </summary>
        public ClockPhase Cpha { get; set; }

        /// <summary>
        /// Specify a conversion to three-wire (write-only) mode.
        /// </summary>
        public WireModeConfig WireMode { get; set; }
    }
}
