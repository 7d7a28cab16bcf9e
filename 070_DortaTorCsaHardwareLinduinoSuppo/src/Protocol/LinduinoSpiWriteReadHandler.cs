using System;
using System.Text;
using DortaTor.Csa.Config;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Hardware.LinduinoSupport.Protocol
{
    /// <summary>
    /// Implements the SPI Write command via the Linduino
    /// </summary>
    [ContextName(typeof(ISpiWriteReadHandler))]
    public class LinduinoSpiWriteReadHandler : LinduinoSpiBaseHandler, ISpiWriteReadHandler
    {
        private byte[] readBytes;

        /// <inheritdoc />
        public int BitsPerReadWord { get; set; }

        /// <inheritdoc />
        public bool MosiIdleHigh {get;set; }

        /// <inheritdoc />
        [ConfigValidate]
        public bool ThreeWire { get; set; }

        /// <inheritdoc />
        public bool HalfDuplex { get; set; }

        /// <inheritdoc />
        public int BitsPerWriteWord { get; set; }

        /// <inheritdoc />
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, ScriptBase16 = true)]
        public byte[] WriteBytes { get; set; }

        /// <inheritdoc />
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public int WriteWordCount { get; set; }

        /// <inheritdoc />
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public int ReadWordCount { get; set; }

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
            // Update bits per parameters
            if(this.HalfDuplex)
            {
                // In half duplex, read and write bits share one transfer. For example, 8 write
                // bits plus 16 read bits gives a 24-bit transfer.
                this.BitsPerTransfer = this.BitsPerReadWord + this.BitsPerWriteWord;
            } else
            {
                // In full duplex, read and write words are the same width as the transfer.
                this.BitsPerWriteWord = this.BitsPerTransfer;
                this.BitsPerReadWord = this.BitsPerTransfer;
            }

            // Update the bytes per parameters and allocate the read buffer
            var dataPerWordBytes = (int)Math.Ceiling(BitsPerTransfer / 8.0);
            var dataPerWriteWordByte = (int)Math.Ceiling(BitsPerWriteWord / 8.0);
            var dataPerReadWordByte = (int)Math.Ceiling(BitsPerReadWord / 8.0);
            readBytes = new byte[dataPerReadWordByte * this.ReadWordCount];

            
            var writeParser = this.GetResponseParser(dataPerWordBytes);
           
            this.InitiateSpi();

            // Values needed for possible buffer size. 
            var exchangeChars = Math.Max(4 + 3 + dataPerWordBytes, dataPerWordBytes*2); // 4 for opening chars, 3 for CS
           
            var exchangeBuilder = new StringBuilder(SketchCommands.InitiateSpi, exchangeChars);

            int readWordResponseBatchCount = 0 ;
            int loopExchangeCounter = 0;
            
            // the loop that sends write words
            int writeWordLoopCounter = 0;
            
            // the loop that executes the little exchanges
            int writeWordIndex = 0;
            
            
            // Maximum number of iterations for either loop
            int wordCounterLimit = Math.Max(this.ReadWordCount, this.WriteWordCount);
            
            // Index for the read words
            int readWordIndex = 0;
            
            // The MOSI byte when the write buffer is exhausted or should be sent in case of read
            string outOfDataMosiByte = MosiIdleHigh ? "FF" : "00";

            // The buffer used to get the response data
            byte[] miso = new byte[dataPerWordBytes * 2];

            var csCommand = this.CSActiveHigh ? SketchCommands.SpiCSHigh : SketchCommands.SpiCSLow;
            var csInverse = this.CSActiveHigh ? SketchCommands.SpiCSLow : SketchCommands.SpiCSHigh;
            
            while (writeWordIndex < wordCounterLimit)
            {
                // Keeps pending exchange text within the board buffer before reading any replies
                // back.
                while (loopExchangeCounter < wordCounterLimit && (readWordResponseBatchCount + 1) * exchangeChars < NativeBufferSize)
                {
                    exchangeBuilder.Append(csCommand); 

                    // Write the word.
                    for (int i = 0; i < dataPerWordBytes; i++)
                    {
                        exchangeBuilder.Append(SketchCommands.SpiWriteReadByte);
                        
                        // See if we have "real write data"
                        if(i < dataPerWriteWordByte && writeWordLoopCounter < this.WriteWordCount)
                        {
                            // Write bytes are stored least significant first but sent most
                            // significant first, hence the reversed index within each word.
                            exchangeBuilder.AppendFormat("{0:X2}", this.WriteBytes[(writeWordLoopCounter * dataPerWriteWordByte) + (dataPerWriteWordByte - 1 - i)]);
                        } else
                        {
                            exchangeBuilder.Append(outOfDataMosiByte);
                        }
                    }

                    exchangeBuilder.Append(csInverse);

                    // Only flush after the last loop
                    if( writeWordLoopCounter + 1 >= wordCounterLimit)
                    {
                        exchangeBuilder.Append(SketchCommands.FlushAndLineFeed);
                    }
                    
                    exchangeChars = exchangeBuilder.Length;

                    Port.Write(exchangeBuilder.ToString());
                    exchangeBuilder.Clear();
                    readWordResponseBatchCount++;

                    // write word loop fields
                    writeWordLoopCounter++;

                    // Outer loop fields
                    loopExchangeCounter++;
                }
                
                int miso_response_bytes_read = 0;
                
                // A serial read can return fewer bytes than requested, so reading repeats until
                // the full hex response for one word has arrived.
                while (miso_response_bytes_read < miso.Length)
                {
                    miso_response_bytes_read += Port.Read(miso, miso_response_bytes_read, miso.Length - miso_response_bytes_read);
                }
                
                var exchange_response = Port.Encoding.GetString(miso); 

                // Responses for words beyond ReadWordCount are consumed but discarded.
                if (readWordIndex < this.ReadWordCount)
                {
                    Array.Copy(writeParser(exchange_response), 0, this.readBytes,readWordIndex * dataPerReadWordByte, dataPerReadWordByte);
                }
                
                // Loop increments
                readWordIndex++;
                readWordResponseBatchCount--;
                writeWordIndex++;
            }

            // Consumes the line terminator produced by the closing flush.
            Port.ReadLine(); // End of the buffered exchange
        }

        /// <inheritdoc />
        protected override void CreateValidators()
        {
            ApplyValidator(()=>this.ThreeWire, (item) =>
            {
                return (item.GetValue<bool>()) ? new CoercedValidationResult("Three Wire is not supported defaulted to false", false) : ValidationResult.Success;
            });
        }
    }
}
