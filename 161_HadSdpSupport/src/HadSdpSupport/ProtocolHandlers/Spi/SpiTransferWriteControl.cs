using System;
using System.Runtime.CompilerServices;
namespace HadSdpSupport.ProtocolHandlers.Spi
{
    /// <summary>
    /// A class representing an SPI write transaction.
    /// </summary>
    internal class SpiTransferWriteControl : SpiTransferControl
    {
        /// <summary>Bit mask for write bytes source</summary>
        private const int WriteSourceMask = 0x00000003;
        /// <summary>Byte mask</summary>
        private const int ByteMask = 0x00000002;
        /// <summary>Container to hold the write data bytes.</summary>
        private Byte[] writeData;

        /// <summary>
        /// Constructor for the <see cref="SpiTransferWriteControl"/> class.
        /// </summary>
        /// <param name="mode"><see cref="SpiMode"/> used by the transaction.</param>
        internal SpiTransferWriteControl(SpiMode mode)
            : base(mode)
        {
        }

        /// <summary>
        /// Constructs the internal commands for the SPI FPGA providing the needed
        /// control words for performing a write operation.
        /// </summary>
        /// <param name="spiAddress">SPI interface address.</param>
        /// <returns>Array of control words for SPI interface.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override uint[] GetTransferControlWords(SpiAddress spiAddress)
        {
            // Builds the write control words from the shared GetControlBits for this write
            // control.
            return null;
        }

        /// <summary>
        /// Sets the data to be written to SPI interface.
        /// </summary>
        /// <param name="writeDataArray">Bytes to be written.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetWriteData(Byte[] writeDataArray)
        {
        }

        /// <summary>
        /// Gets the write data.
        /// </summary>
        /// <param name="transferCount">
        /// Number of bytes to be transfered.
        /// </param>
        /// <param name="spiAddress">
        /// The SPI address.
        /// </param>
        /// <returns>
        /// Write data.
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal uint[] GetWriteData(uint transferCount, SpiAddress spiAddress)
        {
            // Takes transferCount as uint, the same type as SpiTransaction.TransferCount.
            return null;
        }
    }
}
