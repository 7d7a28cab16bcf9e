using System;
using System.Runtime.CompilerServices;
using sdpApi1.Peripherals;

namespace HadSdpSupport.ProtocolHandlers.Spi
{
    /// <summary>
    /// A class representing SPI read transaction.
    /// </summary>
    internal class SpiTransferReadControl : SpiTransferControl
    {
        /// <summary>Bit for enabling read mode</summary>
        private const uint ReadModeBit = 0x80000000;
        /// <summary>Bit for enabling DMA read mode</summary>
        private const int DmaReadModeBit = 0x00000001;
        /// <summary>Bit mask for read bytes destination</summary>
        private const int ReadDestinationMask = 0x00000000;
        /// <summary>Array containing read SPI bytes</summary>
        private Byte [] readData;

        /// <summary>
        /// Constructor for the <see cref="SpiTransferReadControl"/> class.
        /// </summary>
        /// <param name="mode"><see cref="SpiMode"/> used by the transaction.</param>
        internal SpiTransferReadControl(SpiMode mode)
            : base(mode)
        {
        }

        /// <summary>
        /// Constructs the internal command for the SPI FPGA providing the needed
        /// control words for performing a read operation.
        /// </summary>
        /// <param name="spiAddress">SPI interface address.</param>
        /// <returns>Array of control words for SPI interface.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override uint[] GetTransferControlWords(SpiAddress spiAddress)
        {
            // Builds the read control words from the shared GetControlBits plus the read-specific
            // constants declared in this class.
            return null;
        }

        /// <summary>
        /// Returns the data read as a result of performing a read transaction.
        /// </summary>
        /// <returns>Array of bytes containing read data.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Byte[] GetReadData()
        {
            // Returns the bytes gathered by DoReadControl, so it must be called after that method.
            return null;
        }

        /// <summary>
        /// Method that performs the transaction for a read operation.
        /// </summary>
        /// <param name="fpgaControl">Object to control BF540 FPGA on the EVAL board.</param>
        /// <param name="spiReadAddress">SPI interface read address.</param>
        /// <param name="transferCount">Number of bytes to be read.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DoReadControl(IFpga fpgaControl, uint spiReadAddress, uint transferCount)
        {
        }

        /// <summary>
        /// Gets the control sequence.
        /// </summary>
        /// <param name="transferCount">
        /// Number of read transfers.
        /// </param>
        /// <param name="controlBits">
        /// Control bits to be used.
        /// </param>
        /// <returns>
        /// Control sequence
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint[] GetControlSequence(Int32 transferCount, uint controlBits)
        {
            // Takes transferCount as Int32, while DoReadControl receives it as uint.
            return null;
        }

        /// <summary>
        /// Verifies the read data.
        /// </summary>
        /// <param name="readDataArray">
        /// The read data array.
        /// </param>
        /// <param name="byteNum">
        /// The byte number.
        /// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void VerifyReadData(uint[] readDataArray, Int32 byteNum)
        {
        }
    }
}
