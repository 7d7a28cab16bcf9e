/*
 * Writes SPI words through the Linduino by sending each word as its own exchange: chip select on,
 * one send-byte command per byte, chip select off, then a flush. The line the board returns for
 * each flush is read and discarded as an acknowledgement. Several words stay in flight at once,
 * with their number bounded by the native buffer size. The SPI initiate code goes out at the start
 * of the first exchange, after the base class has sent the clock and mode settings.
 */
using System;
using System.Text;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Hardware.Protocol;

namespace DortaTor.Csa.Hardware.LinduinoSupport.Protocol
{
    /// <summary>
    /// Implements the SPI Write command via the Linduino
    /// </summary>
    [ContextName(typeof(ISpiWriteHandler))]
    public class LinduinoSpiWriteHandler : LinduinoSpiBaseHandler, ISpiWriteHandler
    {
        /// <inheritdoc />
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, ScriptBase16 = true)]
        public byte[] WriteBytes { get; set; }

        /// <inheritdoc />
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public int WriteWordCount { get; set; }

        /// <inheritdoc />
        protected override void DoProtocolOperation()
        {
            var dataPerWordBytes = (int)Math.Ceiling(BitsPerTransfer / 8.0);

            GetResponseParser(dataPerWordBytes);

            // This is only a first estimate; after each word it is replaced by the real length of
            // that exchange.
            var exchangeChars = 4 + dataPerWordBytes; // 4 for opening chars, 1 for CS

            this.InitiateSpi();

            // The builder starts out holding the initiate code, so that code is sent only with the
            // first word.
            var exchangeBuilder = new StringBuilder(SketchCommands.InitiateSpi, exchangeChars);

            var wordsWritten = this.WriteWordCount;
            int writeWordIndex = 0;
            int outstandingWordCount = 0;
            int loopExchangeCounter = 0;

            var csCommand = this.CSActiveHigh ? SketchCommands.SpiCSHigh : SketchCommands.SpiCSLow;
            var csInverse = this.CSActiveHigh ? SketchCommands.SpiCSLow : SketchCommands.SpiCSHigh;

            while (writeWordIndex < wordsWritten)
            {
                // For 2-byte words and a 64-character buffer, the first exchange is 11 characters
                // and later ones are 9, so up to 7 words are outstanding.
                while (loopExchangeCounter < wordsWritten && (outstandingWordCount + 1) * exchangeChars < NativeBufferSize)
                {
                    exchangeBuilder.Append(csCommand);

                    // Sends each word's slice from its last byte to its first, so the bytes 34 12
                    // go out as "S12S34".
                    for (int i = (dataPerWordBytes -1 ); i >= 0; i--)
                    {
                        exchangeBuilder.Append(SketchCommands.SendByte);
                        exchangeBuilder.AppendFormat("{0:X2}", WriteBytes[loopExchangeCounter * dataPerWordBytes + i]);
                    }

                    exchangeBuilder.Append(csInverse);

                    exchangeBuilder.Append(SketchCommands.FlushAndLineFeed);

                    exchangeChars = exchangeBuilder.Length;

                    Port.Write(exchangeBuilder.ToString());

                    exchangeBuilder.Clear();

                    outstandingWordCount++;
                    loopExchangeCounter++;
                }

                // One line is read per flushed word, and this frees a slot for the next word.
                Port.ReadLine();
                writeWordIndex++;
                outstandingWordCount--;
            }
        }
    }
}
