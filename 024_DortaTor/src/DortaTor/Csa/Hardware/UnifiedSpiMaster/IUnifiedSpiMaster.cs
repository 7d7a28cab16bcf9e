using System;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster
{
    /// <summary>
    /// SPI master contract; each implementation may throw NotSupportedException for Read or
    /// WriteRead.
    /// </summary>
    public interface IUnifiedSpiMaster
    {
        #region Events

        event EventHandler<SpiMasterEventArgs> StateChanged;

        #endregion

        #region Properties

        /// <summary>
        /// The maximum size of the SPI master BRAM image buffer
        /// </summary>
        ulong MaxBufferByteSize { get; }

        /// <summary>
        /// Get or set the actual frequency of the default SPI clock provided to the AD5700 SPI master.
        /// </summary>
        double DeviceSystemClockHz { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Must run before any transfer; it sets the sizes and chip selects that later transfers
        /// use.
        /// </summary>
        void Configure(
            UnifiedSpiConfiguration config);

        void CleanUp(
            UnifiedSpiConfiguration config);

        void Write(byte[] writeData, int transferCount);

        void Read(byte[] readData, int transferCount);

        void WriteRead(byte[] writeData, byte[] readData, int transferCount);

        /// <summary>
        /// Writes WriteBytesPerTransfer bytes, then reads ReadBytesPerTransfer bytes, for each
        /// transfer; the buffers must hold that many bytes times transferCount.
        /// </summary>
        void WriteThenRead(byte[] writeData, byte[] readData, int transferCount);

        #endregion
    }
}
