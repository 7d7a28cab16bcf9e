namespace DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.SpiMaster
{
    using System;
    using System.Linq;
    using DortaTor.Csa.Numerics;
    using DortaTor.IXNEBEX.Interfaces;

    /// <summary>
    /// The ADS7 spi master core.
    /// </summary>
    public class Ads7SeriesSpiMasterCore : ISpiMasterCore
    {
        private IHardwareDevice device;
        private HsdacUnifiedSpiMaster hsdacUnifiedSpiMaster;

        /// <summary>
        /// Initializes a new instance of the <see cref="Ads7SeriesSpiMasterCore"/> class.
        /// </summary>
        /// <param name="device">The IXNEBEX device.</param>
        public Ads7SeriesSpiMasterCore(IHardwareDevice device)
            : this(device, 16, 8)
        {
            this.device = device;
            this.hsdacUnifiedSpiMaster = new HsdacUnifiedSpiMaster(new FpgaRegisterIo(device));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Ads7SeriesSpiMasterCore"/> class.
        /// </summary>
        /// <param name="device">The IXNEBEX device.</param>
        /// <param name="addressWidth">The address width in bits.</param>
        /// <param name="registerWidth">The register width in bits.</param>
        public Ads7SeriesSpiMasterCore(IHardwareDevice device, int addressWidth, int registerWidth)
        {
            this.device = device;
            AddressWidth = addressWidth;
            RegisterWidth = registerWidth;
            this.hsdacUnifiedSpiMaster = new HsdacUnifiedSpiMaster(new FpgaRegisterIo(device));
        }
        
        /// <summary>
        /// Gets or sets the address width.
        /// </summary>
        public int AddressWidth { get; set; }

        /// <summary>
        /// Gets or sets the register width.
        /// </summary>
        public int RegisterWidth { get; set; }

        /// <summary>
        /// Whole bytes only; widths that are not multiples of 8 are truncated, e.g. 12 gives 1.
        /// </summary>
        private int AddressWidthBytes 
        {
            get { return this.AddressWidth / 8; }
        }

        private int RegisterWidthBytes
        {
            get { return this.RegisterWidth / 8; }
        }

        /// <summary>
        /// Cleans up the core based off the configuration.
        /// </summary>
        /// <param name="config">SPI config.</param>
        public void CleanUp(SpiMasterConfiguration config)
        {
            this.hsdacUnifiedSpiMaster.CleanUp(Convert(config));
        }

        /// <summary>
        /// Configures the core based off the configuration
        /// </summary>
        /// <param name="config">The config.</param>
        public void Configure(SpiMasterConfiguration config)
        {
            this.hsdacUnifiedSpiMaster.Configure(Convert(config));
        }

        /// <summary>
        /// Reads a synchronous ADS7 register by abstracting away the SPI master.
        /// </summary>
        /// <param name="reg">The register address.</param>
        /// <returns>The value read from the ADS7 register.</returns>
        public uint ReadRegister(uint reg)
        {
            // BitConverter yields host byte order, little-endian on Windows, so Take keeps the
            // low-order address bytes.
            var regbytes = BitConverter.GetBytes(reg);
            var addressBytes = AddressWidthBytes == 0 ? new byte[0] : regbytes.Take(AddressWidthBytes).ToArray(AddressWidthBytes);
            if (addressBytes.Length > 0)
            {
                // Sets the top bit of the last address byte, which is the most significant byte
                // taken, to mark the transfer as a read.
                addressBytes[addressBytes.Length - 1] |= (0x80);
            }

            byte[] readData;
            var values = new byte[4];
            this.hsdacUnifiedSpiMaster.Read(addressBytes, RegisterWidthBytes, out readData);
            // Right-aligns the bytes read in a 4-byte buffer; reversing it before ToUInt32 makes
            // the first byte read the most significant, e.g. reading 0x12, 0x34 with a 16-bit
            // register returns 0x1234.
            Array.Copy(readData, 0, values, 4 - RegisterWidthBytes, RegisterWidthBytes);
            return BitConverter.ToUInt32(Enumerable.Reverse(values).ToArray(values.Length), 0);
        }

        /// <summary>
        /// Writes a synchronous ADS7 register by abstracting away the SPI master.
        /// </summary>
        /// <param name="reg">The register address.</param>
        /// <param name="val">The value to write to the ADS7 register.</param>
        public void WriteRegister(uint reg, uint val)
        {
            // Unlike ReadRegister, no read bit is set here, so the top address bit stays as given.
            var regbytes = BitConverter.GetBytes(reg);
            var addressBytes = AddressWidthBytes == 0 ? new byte[0] : regbytes.Take(AddressWidthBytes).ToArray(AddressWidthBytes);
            var valbytes = BitConverter.GetBytes(val);
            // Keeps only the low RegisterWidthBytes bytes of val, least significant first; higher
            // bits are dropped.
            var dataBytes = RegisterWidthBytes == 0 ? new byte[0] : valbytes.Take(RegisterWidthBytes).ToArray(RegisterWidthBytes);
            this.hsdacUnifiedSpiMaster.Write(addressBytes, dataBytes);
        }

        private static UnifiedSpiConfiguration Convert(SpiMasterConfiguration config)
        {
            return new UnifiedSpiConfiguration
                       {
                           RaldarenSpiReadBitEnable = config.RaldarenSpiReadBitEnable,
                           ContinuousClockEnable = config.ContinuousClockEnable,
                           Cpha = (ClockPhase)config.Cpha,
                           Cpol = (ClockPolarity)config.Cpol,
                           CsIndex = config.CsIndex,
                           MOSIControl = (MosiControl)config.MOSIControl,
                           SpiClockRateHz = config.SpiClockRateHz,
                           WireMode = (WireMode)config.WireMode,
                       };
        }
    }
}
