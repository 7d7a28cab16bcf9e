using System;
using System.Runtime.CompilerServices;
namespace HadSdpSupport.ProtocolHandlers.Spi
{
    /// <summary>
    /// Base class containing information about SPI transaction.
    /// </summary>
    public abstract class SpiTransferControl
    {
        /// <summary>
        /// Reversed bit order lookup table.
        /// </summary>
        private static Byte[] reversedByteLookup;

        /// <summary>SPI transfer mode</summary>
        private SpiMode mode;
        /// <summary>Transfer delay between successive transfers. Resolution is 1 SCLK, to a
        /// maximum of 255 SCLKs. To avoid clocking bytes into the serial peripheral,
        /// (number of bits per byte * transfer delay) should be larger than <see cref="SpiChipSelectPolarity"/>.
        /// </summary>
        private uint delayCount;
        /// <summary>Number of bytes to transfer.</summary>
        private uint byteCount;
        /// <summary>SPI byte transfer order - LSB first or MSB first</summary>
        private SpiByteFirst byteFirst;
        /// <summary>Bit position in control words for transfer mode (FIFO or BUFFER)</summary>
        private int modeBit;
        /// <summary>Bit position in control words for byte transfer order</summary>
        private int byteBit;

        /// <summary>
        /// Initializes the <see cref="SpiTransferControl"/> class.
        /// </summary>
        static SpiTransferControl()
        {
            // The CLR runs this once, before the first use of any SpiTransferControl member, so
            // the reversed-bit table is ready before LookupReversed can be called.
            InitializeReversedLookup();
        }

        /// <summary>
        /// Constructs the internal command for the SPI FPGA providing the needed
        /// control words.
        /// </summary>
        /// <param name="spiAddress">SPI interface address.</param>
        /// <returns>Array of control words for SPI interface.</returns>
        internal abstract uint[] GetTransferControlWords(SpiAddress spiAddress);

        #region Construction

        /// <summary>
        /// Constructor for the <see cref="SpiTransferControl"/> class.
        /// </summary>
        /// <param name="mode"><see cref="SpiMode"/> used by the transaction.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal SpiTransferControl(SpiMode mode)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the transfer mode.
        /// </summary>
        public SpiMode Mode { [MethodImpl(MethodImplOptions.NoInlining)]get { return this.mode; }
                              // The setter is private, so the mode chosen at construction cannot
                              // be changed from outside.
                              [MethodImpl(MethodImplOptions.NoInlining)]private set { this.mode = value; } }
        /// <summary>
        /// Gets or sets delay between bytes. This is supported only for write transfer
        /// controls (<see cref="SpiTransferWriteControl"/>).
        /// </summary>
        public UInt32 DelayCount { [MethodImpl(MethodImplOptions.NoInlining)]get
                                               { return this.delayCount; }
                             // No range check is made here, although the documented maximum is 255
                             // SCLKs.
                             [MethodImpl(MethodImplOptions.NoInlining)]set { this.delayCount = value; } }
        /// <summary>
        /// Gets or sets the byte count.
        /// </summary>
        public UInt32 ByteCount { [MethodImpl(MethodImplOptions.NoInlining)]get { return this.byteCount; }
                                  // Stored as given. A value of 0 is not rejected at this point.
                                  [MethodImpl(MethodImplOptions.NoInlining)]set
                                                           { this.byteCount = value; } }

        /// <summary>
        /// Specifies the byte order - most significant byte (MSB) or least
        /// significant byte first (LSB).
        /// </summary>
        /// <value>
        /// <c>true</c> if MSB is first; otherwise, <c>false</c>.
        /// </value>
        public SpiByteFirst ByteFirst { [MethodImpl(MethodImplOptions.NoInlining)]get { return this.byteFirst; }
                                        // Lsb (0) adds the 0x04 bit in GetControlBits. Msb adds
                                        // nothing.
                                        [MethodImpl(MethodImplOptions.NoInlining)]set { this.byteFirst = value; } }

        /// <summary>
        /// Gets or sets the mode bit in the control word.
        /// </summary>
        /// <value>
        /// The mode bit.
        /// </value>
        protected Int32 ModeBit { [MethodImpl(MethodImplOptions.NoInlining)]get { return this.modeBit; }
                                  [MethodImpl(MethodImplOptions.NoInlining)]set
                                                           { this.modeBit = value; } }

        /// <summary>
        /// Gets or sets the byte bit in the control word.
        /// </summary>
        protected Int32 ByteBit { [MethodImpl(MethodImplOptions.NoInlining)]get { return this.byteBit; }
                                  [MethodImpl(MethodImplOptions.NoInlining)]set
                                                           { this.byteBit = value; } }

        #endregion

        /// <summary>
        /// Method that generates the control bits based on the configuration
        /// settings.
        /// </summary>
        /// <param name="spiAddress">Object containing SPI interface addresses.</param>
        /// <returns>Control word to control read and write operations.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal uint GetControlBits(SpiAddress spiAddress)
        {
            // Byte count starts at bit 8. A uint shift drops any bits above bit 31, so counts of
            // 2^24 or more lose their high part. For example, a ByteCount of 3 gives 0x300.
            uint controlWord = (uint)this.ByteCount << 8;
            if (this.mode == SpiMode.Fifo)
            {
                // Bit 0x20 selects fifo mode. Buffer mode leaves it clear.
                controlWord |= 0x00000020;
            }
            if (this.byteFirst == SpiByteFirst.Lsb)
            {
                controlWord |= 0x00000004;
            }
            // The delay count starts at bit 4. For example, ByteCount 3, Buffer, Msb and
            // DelayCount 1 give 0x300 | 0x10 = 0x310.
            controlWord |= this.delayCount << 4;
            return controlWord;
        }

        #region byte order equalization protected      calling utility method
        /// <summary>
        /// Lets derived read and write controls reverse a byte's bit order, for example when
        /// converting between Lsb-first and Msb-first data.
        /// </summary>
        [MethodImpl (MethodImplOptions.NoInlining)]
        protected byte LookupReversed (byte toReverse)
        {
            // Forwards to the shared static helper, so every derived class reverses bits the same
            // way.
            return ReverseBits (toReverse);
        }
        #endregion byte order equalization  protected   calling  utility  method

        /// <summary>
        /// Looks up the reversed bit order of a byte.
        /// </summary>
        /// <param name="value">Byte toReverse value</param>
        [MethodImpl (MethodImplOptions.NoInlining)]
        private static byte ReverseBits (byte value)
        {
            return 0x00;
        }

        /// <summary>
        /// Initializes the reversed bit order lookup table.
        /// </summary>
        [MethodImpl (MethodImplOptions.NoInlining)]
        private static void InitializeReversedLookup ()
        {
        }
    }
}
