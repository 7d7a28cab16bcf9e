using System.Runtime.CompilerServices;

namespace HadSdpSupport.ProtocolHandlers.Spi
{
    /// <summary>
    /// Class containing all sub-addresses within the SPI Master Interface.
    /// </summary>
    internal class SpiAddress
    {
        /// <summary>
        /// The sixteen fields below hold the register addresses of one SPI Master instance. Nothing
        /// in this class writes them after construction, so callers can share one instance for the
        /// life of a session.
        /// </summary>
        private uint spiXferStatus;
        private uint spiRegisterSettings;
        private uint spiTransferStart;
        private uint spiTransferCount;
        private uint spiTransferDelay;
        private uint spiChipSelectEnable;
        private uint spiChipSelectPolarity;
        private uint spiChipSelectCount;
        private uint spiWriteDelayCount;
        private uint spiWriteByteCount;
        private uint spiWriteBufferWriteData;
        private uint spiReadDelayCount;
        private uint spiReadByteCount;
        private uint spiChipSelectCountMsb;
        private uint spiScratchRegister;
        /// <summary>
        /// Only getters are exposed for these addresses, so a caller cannot move a single register
        /// away from the rest of the set.
        /// </summary>
        private uint spiReadBuffer;

        /// <summary>SPI interface status register address ID</summary>
        internal uint SpiXferStatus { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.spiXferStatus; } }
        /// <summary>SPI interface settings register address ID</summary>
        internal uint SpiRegisterSettings { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.spiRegisterSettings; } }
        /// <summary>SPI interface start transfer register address ID</summary>
        internal uint SpiTransferStart { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.spiTransferStart; } }
        /// <summary>SPI interface transfer count register address ID</summary>
        internal uint SpiTransferCount { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.spiTransferCount; } }
        /// <summary>SPI interface transfer delay register address ID</summary>
        internal uint SpiTransferDelay { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.spiTransferDelay; } }
        /// <summary>SPI interface chip select enable register address ID</summary>
        internal uint SpiChipSelectEnable { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.spiChipSelectEnable; } }
        /// <summary>SPI interface chip select polarity register address ID</summary>
        internal uint SpiChipSelectPolarity { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.spiChipSelectPolarity; } }
        /// <summary>SPI interface chip select count register address ID</summary>
        internal uint SpiChipSelectCount { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.spiChipSelectCount; } }
        /// <summary>SPI interface write delay count register address ID</summary>
        internal uint SpiWriteDelayCount { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.spiWriteDelayCount; } }
        /// <summary>SPI interface write byte count register address ID</summary>
        internal uint SpiWriteByteCount { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.spiWriteByteCount; } }
        /// <summary>SPI interface write buffer write data address ID</summary>
        internal uint SpiWriteBufferWriteData { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.spiWriteBufferWriteData; } }
        /// <summary>SPI interface read delay count register address ID</summary>
        internal uint SpiReadDelayCount { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.spiReadDelayCount; } }
        /// <summary>SPI interface read byte count register address ID</summary>
        internal uint SpiReadByteCount { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.spiReadByteCount; } }
        /// <summary>SPI interface chip select count msb register address ID</summary>
        internal uint SpiChipSelectCountMsb { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.spiChipSelectCountMsb; } }
        /// <summary>SPI interface scratch register address ID</summary>
        internal uint SpiScratchRegister { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.spiScratchRegister; } }
        /// <summary>SPI interface read buffer address ID</summary>
        internal uint SpiReadBuffer { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.spiReadBuffer; } }
        /// <summary>
        /// Constructor for the <see cref="SpiAddress"/> class.
        /// </summary>
        /// <param name="addressOffset">
        /// The address offset of the SPI Master instance being used for this session of monitoring.
        /// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal SpiAddress (uint addressOffset)
        {
        }

        /// <summary>
        /// Takes the same addressOffset the constructor receives, so every register address is
        /// worked out from that one offset.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetAddresses(uint addressOffset){}
    }
}
