/*
 * Runs one SPI write-then-read through the SPI master in the controller's FPGA rather than the
 * SDP's own SPI port. It registers the chip select's wire count, clock phase and polarity and
 * chip-select polarity, fills a buffer-mode transaction with the padded write words and the byte
 * counts each way, runs it, and stores the bytes read in ReadBytes.
 */
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Hardware.SdpSupport.UnifiedSpiMaster;
using DortaTor.Csa.Transactions;

using Hardware.UnifiedSpiMaster.HadSpiMaster;
using Hardware.UnifiedSpiMaster.HadSpiMaster.Enum;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// Writes and reads words through the SPI master in the FPGA of the controller board (the ADS7/SDPH1/ADS8/ADS9
    /// FPGA register access): the written bytes, then the read bytes, under one chip select.
    /// </summary>
    [ContextName(typeof(ISpiWriteReadHandler))]
    public class CsaFpgaSpiWriteReadHandler : CsaSpiWriteReadHandler
    {
        protected override void DoProtocolOperation()
        {
            int writeBytesPerWord = BytesPerWord(this.BitsPerWriteWord);
            int readBytesPerWord = BytesPerWord(this.BitsPerReadWord);
            // A negative WriteWordCount takes the count from WriteBytes, rounded down: 10 or 11
            // bytes of 16-bit words give 5 words.
            int writeCount = this.WriteWordCount < 0 ? (this.WriteBytes?.Length ?? 0) / writeBytesPerWord : this.WriteWordCount;

            // A new master is built on each call, so peripheral settings do not carry over between
            // transactions.
            var master = new SpiMaster { RegisterIo = new DynamicFpgaRegisterIo(16, this.Controller) };
            master.RegisterPeripheral(this.CSIndex, new SpiPeripheralSettings
            {
                Connection = this.ThreeWire ? SpiConnection.ThreeWire : SpiConnection.FourWire,
                ClockPhase = this.Cpha ? SpiClockPhase.TrailingEdge : SpiClockPhase.LeadingEdge,
                ClockPolarity = this.Cpol ? SpiClockPolarity.High : SpiClockPolarity.Low,
                ChipSelectPolarity = this.CSActiveHigh ? SpiChipSelectPolarity.ActiveHigh : SpiChipSelectPolarity.ActiveLow,
            });

            var transaction = new SpiTransaction(SpiMode.Buffer);
            // Cut or filled to writeCount words: 3 bytes for 2 words of 2 bytes, with MOSI idle
            // high, become those 3 bytes followed by 0xFF.
            transaction.SetWriteData(Padded(this.WriteBytes, writeCount, writeBytesPerWord, this.MosiIdleHigh));
            transaction.WriteTransferControl.ByteCount = (uint)(writeCount * writeBytesPerWord);
            // 4 read words of 24 bits, 3 bytes each, ask for 12 bytes.
            transaction.ReadTransferControl.ByteCount = (uint)(this.ReadWordCount * readBytesPerWord);
            master.PerformTransaction(this.CSIndex, transaction);
            this.ReadBytes = transaction.GetReadData();
        }
    }
}
