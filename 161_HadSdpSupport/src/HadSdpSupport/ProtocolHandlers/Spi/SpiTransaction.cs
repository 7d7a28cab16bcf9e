using System;
using System.Runtime.CompilerServices;
namespace HadSdpSupport.ProtocolHandlers.Spi
{
    using System.Diagnostics.CodeAnalysis;
    using sdpApi1.Peripherals;

    /// <summary>
    /// A class representing a SPI transaction.
    /// </summary>
    [SuppressMessage ("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "this class should not be compared")]
    public class SpiTransaction
    {
        /// <summary>
        /// Number of bits per byte.
        /// </summary>
        private const int BitsPerByte = 8;

        /// <summary>
        /// Object containing all information about write transfer.
        /// </summary>
        private SpiTransferWriteControl writeControl;
        /// <summary>
        /// Object containing all information about read transfer.
        /// </summary>
        private SpiTransferReadControl readControl;
        /// <summary>
        /// Transfer count for burst (batch) type of transactions.
        /// </summary>
        private uint transferCount;
        /// <summary>
        /// Transfer delay for burst (batch) type of transactions.
        /// </summary>
        private uint transferDelay;
        /// <summary>
        /// Chip select count for burst (batch) type of transactions.
        /// </summary>
        private uint chipSelectCount;

        /// <summary>
        /// Constructor for SPI transaction class.
        /// </summary>
        /// <param name="mode">
        /// <see cref="SpiMode"/> used by the transaction
        /// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpiTransaction (SpiMode mode)
        {
        }

        /// <summary>
        /// Gets or sets the transfer count
        /// </summary>
        /// <example>
        /// If only write control operations are to be performed, the following note applies:
        /// <para>NOTE 1: Setting N = 0 will turn the SCLK and CS off and will not send any data. For the last <see cref="SpiTransferControl.ByteCount"/>,
        /// set <see cref="TransferCount"/> to B - 1.</para>
        /// <para>NOTE 2: Setting B = 0 is prohibited.</para>
        /// <para>NOTE 3: If a control word write is done with the B value set larger than N + 1, an ordering error results as
        /// soon as the second data word is written.</para>
        /// <para>Supported for both fifo and buffer transactions.</para>
        /// </example>
        public uint TransferCount { [MethodImpl(MethodImplOptions.NoInlining)]get { return this.transferCount; }
                    // Stored without checks. The rules in the example above (B not 0, B no larger
                    // than N + 1) are left to the caller.
                    [MethodImpl(MethodImplOptions.NoInlining)]set { this.transferCount = value; } }

        /// <summary>
        /// Gets or sets transfer delay to insert between transfers (in-between successive <see cref="SpiTransferControl.ByteCount"/>'s).
        /// <para>Supported for fifo type of transactions only.</para>
        /// </summary>
        public uint TransferDelay { [MethodImpl(MethodImplOptions.NoInlining)]get { return this.transferDelay; }
                                   // Stored without checks. It only has meaning for fifo
                                   // transactions.
                                   [MethodImpl(MethodImplOptions.NoInlining)]set { this.transferDelay = value; } }

        /// <summary>
        /// Gets of sets chip select count (or chip select to byte count delay), <para>i.e. 1 value
        /// is approx equal to 44 serial clock cycles. </para>
        /// <para>Supported for fifo type of transactions only.</para>
        /// </summary>
        public uint ChipSelectCount { [MethodImpl(MethodImplOptions.NoInlining)]get { return this.chipSelectCount; }
                                      // One unit is roughly 44 serial clocks, so a value of 10
                                      // gives a delay of about 440 SCLK cycles. Used for fifo
                                      // transactions only.
                                      [MethodImpl(MethodImplOptions.NoInlining)]set
                                                               { this.chipSelectCount = value; } }

        /// <summary>Gets <see cref="WriteTransferControl"/> object. </summary>
        public SpiTransferControl WriteTransferControl { [MethodImpl(MethodImplOptions.NoInlining)]get { return this.writeControl; } }
        /// <summary>Gets <see cref="ReadTransferControl"/> object. </summary>
        public SpiTransferControl ReadTransferControl { [MethodImpl(MethodImplOptions.NoInlining)]get { return this.readControl; } }

        /// <summary>
        /// Method that allows you to set delay count and write transfer type of transaction
        /// </summary>
        /// <example>
        /// To set the delay count to 0x16 SPI clock cycles + 1, and transfer one byte
        /// of data (in case of buffer operation) set <paramref name="writeData"/> data
        /// to 0x16 (or decimal 22).
        /// <para>Note: The maximum value for the data
        /// that can be sent is 255 with the minimum value of 0.</para>
        /// </example>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetWriteData(Byte [] writeData)
        {
        }

        /// <summary>
        /// Method that allows you to get read data from the SPI ReadByte register or
        /// Read FIFO depending on the selected read byte order and order of the
        /// read data.
        /// </summary>
        /// <returns>Read data.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Byte [] GetReadData()
        {
            return null;
        }

        /// <summary>
        /// Method that generates all the control words for performing a batch
        /// (continuous) write or read operation on the peripheral.
        /// </summary>
        /// <returns>Array of 32-bit control words.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal uint[] GetTransactionControlWords(SpiAddress spiAddress)
        {
            return null;
        }

        /// <summary>
        /// Method that generates the peripheral specific control bits.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal uint GetPeripheralSettingBits(SpiAddress spiAddress)
        {
            return 0x00000000;
        }

        /// <summary>
        /// Method that generates an array of data words used during a write
        /// transaction.
        /// </summary>
        /// <param name="spiAddress">SPI interface addresses.</param>
        /// <returns>Array of data words.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal uint[] GetWriteData(SpiAddress spiAddress)
        {
            return null;
        }

        /// <summary>
        /// Method that performs the required read control operation on the SPI
        /// interface.
        /// </summary>
        /// <param name="fpgaControl">Object to control BF540 FPGA on the
        /// SDP board.</param>
        /// <param name="spiReadBufferAddress">Address of the SPI interface read buffer.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DoReadControl(IFpga fpgaControl, uint spiReadBufferAddress)
        {
        }

        /// <summary>
        /// Method that performs the required read transfer status operation on
        /// the SPI interface.
        /// </summary>
        /// <param name="fpgaControl">Object to control BF540 FPGA on the
        /// SDP board.</param>
        /// <param name="spiXferStatusAddress">Address of the SPI interface transfer status register.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DoReadXferStatus(IFpga fpgaControl, uint spiXferStatusAddress)
        {
        }
    }
}
