namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// An interface to control the serial peripheral interface (SPI) core in the FPGA.
    /// </summary>
    public interface ISpiMasterCore
    {
        #region Properties

        /// <summary>
        /// The number of bits used for addresses.
        /// </summary>
        int AddressWidth { get; set; }

        /// <summary>
        /// The number of bits used for registers.
        /// </summary>
        int RegisterWidth { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Set up the SPI hardware based on the device's configuration options object. To be used with slave devices.
        /// </summary>
        /// <param name="config">A structure with all configuration information necessary to configure this module.</param>
        void Configure(SpiMasterConfiguration config);

        /// <summary>
        /// Finish SPI communicating with the slave device.
        /// </summary>
        /// <param name="config">All configuration information possibly used by the device.</param>
        void CleanUp(SpiMasterConfiguration config);

        /// <summary>
        /// Write a slave's register.
        /// </summary>
        /// <param name="reg">The address of the register to write.</param>
        /// <param name="val">The value to write to the register.</param>
        void WriteRegister(uint reg, uint val);

        /// <summary>
        /// Read a slave's register.
        /// </summary>
        /// <param name="reg">The address of the register to read.</param>
        /// <returns>The value of the register.</returns>
        uint ReadRegister(uint reg);

        #endregion Methods
    }
}
