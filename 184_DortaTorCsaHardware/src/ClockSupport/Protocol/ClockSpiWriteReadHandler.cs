using System;
using DortaTor.Csa.Config;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Hardware.ClockSupport.DriverInterface;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Numerics;



namespace DortaTor.Csa.Hardware.ClockSupport.Protocol
{
    /// <summary>
    /// This class handles SPI Write and Read Transactions for the EVAL boards
    /// Most of the functions are defined here however the major functions are in the HAL layer
    /// </summary>
    [ContextName(typeof(ISpiWriteReadHandler))]
    public class ClockSpiWriteReadHandler : ProtocolHandler, ISpiWriteReadHandler
    {
        /// <summary>
        /// Starts empty rather than null, so the zero-filled buffer in DoProtocolOperation is only
        /// built when null is set explicitly.
        /// </summary>
        private byte[] writeBytes = new byte[0];
        private byte[] readBytes;
        /// <summary>
        /// -1 means the word count is worked out from WriteBytes at transfer time.
        /// </summary>
        private int writeWordCount = -1;
        private int readWordCount;

        public ClockSpiWriteReadHandler()
        {

        }
        /// <summary>
        /// Configures the SCK clock to the specified setting
        /// This cannot be changed for EVAL boards
        /// Clock Speed is forced to 150KHz
        /// Default Clock Speed is 150K
        /// </summary>
        public int SerialClockHz { get; set; }
        /// <summary>
        /// Configures the delay between two Transfer Words
        /// This cannot be changed and is forced to 0 for EVAL boards
        /// </summary>
        [ConfigValidate]
        public int CSDelayCycles { get; set; }

        /// <summary>
        /// Configures SPI Chip Select
        /// Only one CS is supported in this version and hence is forced to zero
        /// </summary>
        [ConfigValidate]
        public int CSIndex { get; set; }

        /// <summary>
        /// Configures SPI Chip Select Mode
        /// Chip Select Mode is set to toggle per word
        /// </summary>
        [ConfigValidate]
        public int CSMode { get; set; }

        /// <summary>
        /// Configures the CS Toggle
        /// Chip Select is forced to false
        /// Active High CS is not supported
        /// </summary>
        [ConfigValidate]
        public bool CSActiveHigh { get; set; }

        /// <summary>
        /// Configures the SPI bus
        /// Default bus is forced to 0
        /// </summary>
        public int Bus { get; set; }


        /// <summary>
        /// Configures the Clock Phase (CPHA) of the SCH bus
        /// Clock Phase is false for EVAL boards
        /// </summary>
        [ConfigValidate]
        public bool Cpha { get; set; }

        /// <summary>
        /// Configures the Clock Polarity (CPOL) of the SCH bus
        /// Clock Polarity is false for EVAL boards
        /// </summary>
        [ConfigValidate]
        public bool Cpol { get; set; }

        /// <summary>
        /// Configures the number of bits per transfer word
        /// This must be a multiple of 8
        /// </summary>
        public int BitsPerTransfer { get; set; }

        /// <summary>
        /// The write byte settings
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptBase16 = true, ScriptOrder = 0)]
        public byte[] WriteBytes
        {
            get { return writeBytes; }
            set { writeBytes = value; }
        }

        /// <summary>
        /// To configure the number of words written to the bus
        /// A value of zero is used for read only operations
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public int WriteWordCount
        {
            get { return writeWordCount; }
            set { writeWordCount = value; }
        }
		
        /// <summary>
        /// A Flag to set the initial idle state of MOSI line
        /// </summary>
        public bool MosiIdleHigh { get; set; }

        /// <summary>
        /// A Flag to enable 3 wire mode
        /// </summary>
        public bool ThreeWire { get; set; }

        /// <summary>
        /// To enable half Duplex mode in this Interface
        /// Set by default to True
        /// Cannot be changed
        /// </summary>        
        
        [ConfigValidate]
        public bool HalfDuplex { get; set; }

        /// <summary>
        /// Set the number of read bits per result word
        /// This must be a multiple of 8
        /// </summary>
        public int BitsPerReadWord { get; set; }

        /// <summary>
        /// Set the number of Write bits per write word    
        /// This must be a multiple of 8
        /// </summary>
        public int BitsPerWriteWord { get; set; }

        /// <summary>
        /// This number controls the number of words read from the bus   
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public int ReadWordCount
        {
            get { return readWordCount; }
            set { readWordCount = value; }
        }
        #region Public Interface

        /// <summary>
        /// Type: ITransactionResult
        /// Retuns the result of read transaction
        /// </summary>
        byte[] ITransactionResult<byte[]>.Result
        {
            // Null until a transfer has run.
            get { return readBytes; }
        }

        #endregion
        protected int Handle { get; set; }

        /// <summary>
        /// Internal function to get the Serial Port Handle
        /// </summary>
        protected override void OnLocked()
        {
            // Handle is only set when the controller exposes a driver handle; otherwise it keeps
            // its previous value.
            IDriverHandleProvider Provider;
            if (Controller.TryGetInterface(out Provider))
            {
                Handle = Provider.LowLevelHandle;
            }
        }

        /// <summary>
        /// Internal function to set the serial Handle Index to invalid value
        /// </summary>
        protected override void OnUnlocking()
        {
            // Marks the handle invalid so no transfer uses a stale driver handle after unlock.
            Handle = -1;
        }

        /// <summary>
        /// To handle protocol transaction and perform Write/read
        /// </summary>
        protected override void DoProtocolOperation()
        {
            if (HalfDuplex)
            {
                // In half duplex one transfer carries the write word then the read word, so the
                // transfer size is their sum, e.g. 8 + 16 gives 24 bits.
                this.BitsPerTransfer = this.BitsPerReadWord + this.BitsPerWriteWord;
            }

            // The local shadows the field so the read-write branch can raise it without changing
            // ReadWordCount.
            int readWordCount = this.ReadWordCount;
            int writeWordCount = this.writeWordCount;
            // A negative count means "derive from data": bytes divided by bytes per word, e.g. 6
            // bytes at 16 bits per word gives 3 words. Left-over bytes that do not fill a word are
            // ignored.
            if (writeWordCount < 0 && writeBytes != null && this.BitsPerWriteWord > 0)
                writeWordCount = writeBytes.Length / (int)Math.Ceiling(this.BitsPerWriteWord / 8.0);

            // A null buffer is replaced with zeros sized from WriteWordCount; if that count is
            // still negative the array size is negative and allocation throws.
            if (writeBytes == null)
            {
                writeBytes = new byte[writeWordCount * (int)Math.Ceiling(this.BitsPerWriteWord / 8.0)];

                if (this.MosiIdleHigh)
                    writeBytes.Fill<byte>(255, 0);
            }

            byte[] numArray4;
            // A zero or negative write count always makes a read only transfer, even if
            // ReadWordCount is also zero, which then reads nothing.
            if (writeWordCount <= 0)
            {
                //Read Only Transaction

                int num3 = (int)Math.Ceiling(this.BitsPerReadWord / 8.0);
                readBytes = new byte[this.ReadWordCount * num3];
                // Uses the field and the property interchangeably; they hold the same value, since
                // the local copy is not changed in this branch.
                for (int i = 0; i < this.readWordCount; ++i)
                    Array.Copy(RaldarenClockEval.SpiRead(this.Handle, new byte[0], num3, !this.ThreeWire), 0, this.readBytes, i * num3, num3);
            }
            else if (readWordCount <= 0)
            {
                //Write Only Transaction
                numArray4 = new byte[(int)Math.Ceiling(this.BitsPerWriteWord / 8.0)];
                // A write only transfer returns an empty result, not null.
                readBytes = new byte[0];
                for (int i = 0; i < writeWordCount; ++i)
                {
                    // Copies one write word at a time into a reused buffer; the driver gets a full
                    // word per call.
                    Array.Copy(this.writeBytes, i * numArray4.Length, numArray4, 0, numArray4.Length);
                    RaldarenClockEval.SpiWrite(this.Handle, numArray4);
                }
            }
            else
            {
                //Read - Write Transaction
                int num5 = (int)Math.Ceiling(this.BitsPerReadWord / 8.0);
                numArray4 = new byte[(int)Math.Ceiling(this.BitsPerWriteWord / 8.0)];
                // The loop runs for the larger of the two counts, so write words past
                // ReadWordCount are still sent.
                if (writeWordCount > readWordCount)
                    readWordCount = writeWordCount;
                this.readBytes = new byte[readWordCount * num5];
                int length1 = this.writeBytes.Length;
                // Grows the write buffer to one word per read word, so every read clocks out a
                // write word. New bytes start at zero, e.g. 2 write words of 1 byte padded to 4
                // words gives 4 bytes, the last 2 zero.
                Array.Resize<byte>(ref this.writeBytes, readWordCount * (int)Math.Ceiling(this.BitsPerWriteWord / 8.0));
                // With MOSI idle high the padding is overwritten with 0xFF, starting at the old
                // length so the caller's bytes are kept.
                if (this.MosiIdleHigh)
                    this.writeBytes.Fill<byte>(255, length1);
                for (int i = 0; i < readWordCount; ++i)
                {
                    Array.Copy(this.writeBytes, i * numArray4.Length, numArray4, 0, numArray4.Length);
                    Array.Copy(RaldarenClockEval.SpiRead(this.Handle, numArray4, num5, !this.ThreeWire), 0, this.readBytes, i * num5, num5);
                }
                // Trims the read buffer back to the requested ReadWordCount, dropping words read
                // only because more words were written than read. Uses the property, not the local
                // that was raised to the write count.
                Array.Resize<byte>(ref this.readBytes, this.ReadWordCount * (int)Math.Ceiling(this.BitsPerReadWord / 8.0));
            }
        }

        /// <summary>
        /// The fixed bus settings are coerced to the only value the board supports instead of
        /// failing. Half duplex and the bit sizes give errors, because there is no value to
        /// substitute.
        /// </summary>
        protected override void CreateValidators()
        {
            // Clock Select Function - Cannot be configured
            ApplyValidator(() => SerialClockHz, item =>
            item.GetValue<int>() == 150000 ?
            ValidationResult.Success :
            new CoercedValidationResult("Clock frequency cannot be modified", 150000)
            );

            // CSDelay Cycles - Cannot be configured
            ApplyValidator(() => CSDelayCycles, item =>
            item.GetValue<int>() == 0 ?
            ValidationResult.Success :
            new CoercedValidationResult("The timing between words cannot be controlled, '0' is the only valid value.", 0)
            );

            // CSIndex - Cannot be configured
            ApplyValidator(() => CSIndex, item =>
            item.GetValue<int>() == 0 ?
            ValidationResult.Success :
            new CoercedValidationResult("The only chip select supported is '0'.", 0)
            );

            // CSMode - Cannot be configured
            ApplyValidator(() => CSMode, item =>
            item.GetValue<int>() == 0 ?
            ValidationResult.Success :
            new CoercedValidationResult("The only chip mode supported is 'toggle-per-word'.", 0)
            );

            // CS Active High or Low Selection - Cannot be configured
            ApplyValidator(() => CSActiveHigh, item =>
            item.GetValue<bool>() == false ?
            ValidationResult.Success :
            new CoercedValidationResult("Only active low chip select is supported.", false)
            );

            // Bus Selection - Cannot be configured
            ApplyValidator(() => Bus, item =>
            item.GetValue<int>() == 0 ?
            ValidationResult.Success :
            new CoercedValidationResult("Only bus '0' is supported.", 0)
            );

            // Clock Phase Selection - Cannot be configured
            ApplyValidator(() => Cpha, item =>
            item.GetValue<bool>() == false ?
            ValidationResult.Success :
            new CoercedValidationResult("Only CPHA=false is supported.", false)
            );

            // Clock Polarity Selection - Cannot be configured
            ApplyValidator(() => Cpol, item =>
            item.GetValue<bool>() == false ?
            ValidationResult.Success :
            new CoercedValidationResult("Only CPOL=false is supported.", false)
            );

            
            //To check the Half Duplex mode in RALDAREN Clock Controller
            ApplyValidator(() => HalfDuplex, item =>
            item.GetValue<bool>() ?
            ValidationResult.Success :
            new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.Unknown, "Clock Controller only works in half duplex mode on SPI.")
            );

            // Validator for number of bits read word provides
            ApplyValidator(() => BitsPerReadWord, item =>
            item.GetValue<int>() % 8 == 0 ?
            ValidationResult.Success :
            new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.Unknown, "Read word bits must be a multiple of 8")
            );


            // Validator for number of bits Transfer Word
            ApplyValidator(() => BitsPerTransfer, item =>
            item.GetValue<int>() % 8 == 0 ?
            ValidationResult.Success :
            new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.Unknown, "Transfer bits must be a multiple of 8")
            );

            // Validator for number of bits Write Word
            ApplyValidator(() => BitsPerWriteWord, item =>
            item.GetValue<int>() % 8 == 0 ?
            ValidationResult.Success :
            new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.Unknown, "Write word bits must be a multiple of 8")
            );

        }



    }
}
