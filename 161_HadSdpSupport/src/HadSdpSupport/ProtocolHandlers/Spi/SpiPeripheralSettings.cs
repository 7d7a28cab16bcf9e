using System.Runtime.CompilerServices;
namespace HadSdpSupport.ProtocolHandlers.Spi
{
    /// <summary>
    /// Class representing the SPI peripheral settings to be used for communications with a
    /// serial peripheral.
    /// </summary>
    public class SpiPeripheralSettings
    {
        /// <summary>
        /// Connection is encoded by GetPeripheralSettingsControlWord below, matching
        /// SpiConnection.ThreeWire, which carries its own value of 128.
        /// </summary>
        private SpiConnection connection;
        private SpiClockPhase clockPhase;
        private SpiClockPolarity clockPolarity;
        private SpiClockMode clockMode;
        private SpiChipSelectPolarity chipSelectPolarity;

        /// <summary>
        /// Default constructor for the <see cref="SpiPeripheralSettings"/> class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpiPeripheralSettings ()
        {

        }

        /// <summary>
        /// Gets or sets the SPI Connection type
        /// <para>Default: 4-wire</para>
        /// </summary>
        public SpiConnection Connection { [MethodImpl(MethodImplOptions.NoInlining)]get { return this.connection; }
                                          [MethodImpl(MethodImplOptions.NoInlining)]set { this.connection = value; }}

        /// <summary>
        /// Gets or sets the SPI Clock Phase
        /// <para>Default: Data is valid on leading edge.</para>
        /// </summary>
        public SpiClockPhase ClockPhase { [MethodImpl(MethodImplOptions.NoInlining)]get { return this.clockPhase; }
                                          [MethodImpl(MethodImplOptions.NoInlining)]set { this.clockPhase = value; }}

        /// <summary>
        /// Gets or sets the SPI Clock Polarity
        /// <para>Default: Serial clock line remains low when no data is being transferred.</para>
        /// </summary>
        public SpiClockPolarity ClockPolarity { [MethodImpl(MethodImplOptions.NoInlining)]get { return this.clockPolarity; }
                                                [MethodImpl(MethodImplOptions.NoInlining)]set { this.clockPolarity = value; }}

        /// <summary>
        /// Gets or sets the SPI Clock Mode
        /// <para>Default: SPI clock  is continuous.</para>
        /// </summary>
        public SpiClockMode ClockMode { [MethodImpl(MethodImplOptions.NoInlining)]get { return this.clockMode; }
                                        [MethodImpl(MethodImplOptions.NoInlining)]set { this.clockMode = value; }}

        /// <summary>
        /// Gets or sets the SPI Chip Select Polarity
        /// <para>Default: Slave select line is active high.</para>
        /// </summary>
        public SpiChipSelectPolarity ChipSelectPolarity { [MethodImpl(MethodImplOptions.NoInlining)]get { return this.chipSelectPolarity; }
                                                          [MethodImpl(MethodImplOptions.NoInlining)]set { this.chipSelectPolarity = value; }}

        /// <summary>
        /// Return a 32-bit control word constructed in using configuration settings.
        /// </summary>
        /// <param name="spiAddress">Object containing SPI interface addresses.</param>
        /// <returns>32-bit control word</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal uint GetPeripheralSettingsControlWord(SpiAddress spiAddress)
        {
            // Control word configured with all bits initialized to 0.
            uint controlWord = 0x00000000;
            // The bit values below are literals, independent of the enum values. Changing an enum
            // number does not change the word, and the reverse also holds.
            if (this.clockPhase == SpiClockPhase.TrailingEdge)
            {
                // 0x20 matches SpiClockPhase.TrailingEdge = 32.
                controlWord = controlWord | 0x00000020;
            }
            if (this.clockPolarity == SpiClockPolarity.High)
            {
                // 0x10 matches SpiClockPolarity.High = 16.
                controlWord = controlWord | 0x00000010;
            }
            if (this.clockMode == SpiClockMode.Burst)
            {
                // 0x40 matches SpiClockMode.Burst = 64.
                controlWord = controlWord | 0x00000040;
            }
            if (this.connection == SpiConnection.ThreeWire)
            {
                // 0x80 matches SpiConnection.ThreeWire = 128.
                controlWord = controlWord | 0x00000080;
            }
            if (this.chipSelectPolarity == SpiChipSelectPolarity.ActiveHigh)
            {
                // Bit 0 is set for ActiveHigh. ActiveLow leaves it clear.
                controlWord = controlWord | 0x00000001;
            }
            // With every option left at its zero default the result is 0x00. With trailing edge,
            // high polarity, burst and active high all set, the result is 0x20|0x10|0x40|0x01 =
            // 0x71.
            return controlWord;
        }
    }
}
