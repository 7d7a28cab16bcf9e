/*
 * Reads SPI words through the Linduino by recording one exchange on the board and replaying it
 * once per word. The recording lowers chip select, clocks out idle bytes, restores chip select and
 * flushes. Replays are queued ahead of reading so the board's buffer never holds more pending
 * responses than it can fit, and each hex line read back fills one word of Result.
 */
using System;
using System.Text;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Hardware.Protocol;

namespace DortaTor.Csa.Hardware.LinduinoSupport.Protocol
{
    /// <summary>
    /// Implements the SPI Read command via the Linduino
    /// </summary>
    [ContextName(typeof(ISpiReadHandler))]
    public class LinduinoSpiReadHandler : LinduinoSpiBaseHandler, ISpiReadHandler, ITransactionResult<byte[]>
    {
        /// <summary>
        /// Holds the words from the latest run in order, each taking bytesPerReadWord bytes; it
        /// stays null until a run has happened.
        /// </summary>
        private byte[] readBytes;

        /// <inheritdoc />
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public int ReadWordCount { get; set; }

        /// <inheritdoc />
        public bool MosiIdleHigh { get; set; }

        /// <inheritdoc />
        public byte[] Result
        {
            get
            {
                return readBytes;
            }
        }

        /// <inheritdoc />
        protected override void DoProtocolOperation()
        {
            // Rounds up to whole bytes, so 12 bits gives 2 bytes.
            var bytesPerReadWord = (int)Math.Ceiling(BitsPerTransfer / 8.0);
            readBytes = new byte[bytesPerReadWord * ReadWordCount];

            this.InitiateSpi();

            Port.Write(SketchCommands.InitiateSpi);

            var exchangeBuilder = new StringBuilder();

            // Everything between "t" and "u" is stored on the board rather than run, so one short
            // "w" later replays the whole exchange.
            exchangeBuilder.Append(SketchCommands.BeginRecording);

            var csCommand = this.CSActiveHigh ? SketchCommands.SpiCSHigh : SketchCommands.SpiCSLow;

            exchangeBuilder.Append(csCommand);

            // Each byte is a write-read exchange, and the written value is only the idle MOSI
            // level.
            for (int i = 0; i < bytesPerReadWord; i++)
            {
                exchangeBuilder.Append(SketchCommands.SpiWriteReadByte);
                exchangeBuilder.Append(this.MosiIdleHigh ? "FF" : "00");
            }


            var csInverse = this.CSActiveHigh ? SketchCommands.SpiCSLow : SketchCommands.SpiCSHigh;
            exchangeBuilder.Append(csInverse);

            exchangeBuilder.Append(SketchCommands.FlushAndLineFeed);
            exchangeBuilder.Append(SketchCommands.EndRecording);

            Port.Write(exchangeBuilder.ToString());

            var parserAction = this.GetResponseParser(bytesPerReadWord);

            int readWordResponseBatchCount = 0;
            int readWordCounter = ReadWordCount;
            int resultIndex = 0;
            // Each response is two hex characters per byte plus the line feed, so a 2-byte word
            // needs 5 characters.
            int bytesPerResponse = (bytesPerReadWord*2) + 1;

            while (resultIndex < ReadWordCount)
            {
                // Queues replays while one more response still fits under NativeBufferSize; with
                // 5-character responses and a 64-character buffer, at most 12 are outstanding.
                while (readWordCounter > 0 && (readWordResponseBatchCount + 1) * bytesPerResponse < NativeBufferSize)
                {
                    Port.Write(SketchCommands.PlayRecording);
                    readWordResponseBatchCount++;
                    readWordCounter--;
                }

                var response = Port.ReadLine();
                var bytes = parserAction(response);
                // Takes only the first bytesPerReadWord bytes of the parsed value and drops the
                // rest of the wider integer.
                Array.Copy(bytes, 0, readBytes, resultIndex * bytesPerReadWord, bytesPerReadWord);

                resultIndex++;
                // Freeing one slot lets the next pass queue one more replay.
                readWordResponseBatchCount--;
            }
        }
    }
}
