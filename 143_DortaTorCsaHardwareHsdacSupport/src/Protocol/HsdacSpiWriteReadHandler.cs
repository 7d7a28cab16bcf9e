/*
 * Runs half-duplex SPI transfers through an evaluation board interface, one word per chip-select
 * cycle. CreateValidators coerces or rejects the configuration values. DoProtocolOperation copies
 * them into the shared SPI_Settings through ApplySettings, then picks a write-only, read-only or
 * write-then-read path from the word counts. Handle is set in OnLocked, only when the controller
 * exposes IEvalBoard, and cleared in OnUnlocking, so transfers must run between the two. Each
 * word's bytes are reversed before writing and after reading, and the gathered read bytes become
 * the transaction Result.
 */
using System;
using System.Linq;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.IXNEBEX.EvaluationBoards;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Config;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.HsdacSupport.Protocol
{
    [ContextName(typeof(ISpiWriteReadHandler))]
    public class HsdacSpiWriteReadHandler : ProtocolHandler, ISpiWriteReadHandler
    {
        #region Fields

        /// <summary>
        /// A single settings object is reused by every transfer, and CSHighAtCompletion is changed
        /// on it before each write or read. InitializeClone gives each clone its own copy.
        /// </summary>
        private SPI_Settings settings = new SPI_Settings();
        private byte[] writeBytes = new byte[0];
        /// <summary>
        /// -1 means no count was set, so DoProtocolOperation derives the count from the length of
        /// writeBytes.
        /// </summary>
        private int writeWordCount = -1;
        /// <summary>
        /// Stays null until the first operation, which replaces it with a new array every time.
        /// </summary>
        private byte[] readBytes;
        private int readWordCount;

        #endregion

        #region Properties

        #region Configuration

        [Config.ConfigValidate]
        public int SerialClockHz { get; set; }
        [Config.ConfigValidate]
        public int CSDelayCycles { get; set; }
        public int CSIndex { get; set; }
        public int CSMode { get; set; }
        public bool CSActiveHigh { get; set; }
        public int Bus { get; set; }
        public bool Cpha { get; set; }
        public bool Cpol { get; set; }
        public int BitsPerTransfer { get; set; }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, ScriptBase16 = true)]
        public byte[] WriteBytes
        {
            get
            {
                return writeBytes;
            }
            set
            {
                writeBytes = value;
            }
        }
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public int WriteWordCount
        {
            get
            {
                return writeWordCount;
            }
            set
            {
                writeWordCount = value;
            }
        }
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public int ReadWordCount
        {
            get
            {
                return readWordCount;
            }
            set
            {
                readWordCount = value;
            }
        }

        public bool MosiIdleHigh { get; set; }

        /// <summary>
        /// Returns the buffer filled by the last DoProtocolOperation, or null if none has run yet.
        /// </summary>
        byte[] ITransactionResult<byte[]>.Result
        {
            get
            {
                return readBytes;
            }
        }

        public bool ThreeWire { get; set; }
        [Config.ConfigValidate]
        public bool HalfDuplex { get; set; }
        public int BitsPerReadWord { get; set; }
        public int BitsPerWriteWord { get; set; }
        #endregion

        #region State

        protected IEvalBoard Handle { get; set; }

        #endregion
        #endregion

        #region Methods


        /// <summary>
        /// If the controller has no IEvalBoard, Handle keeps its earlier value, which is null after
        /// OnUnlocking.
        /// </summary>
        protected override void OnLocked()
        {
            IEvalBoard handle;
            if (Controller.TryGetInterface<IEvalBoard>(out handle))
            {
                this.Handle = handle;
            }
        }
        protected override void OnUnlocking()
        {
            Handle = null;
        }
        protected override void DoProtocolOperation()
        {
            // This check also runs at execution time, so a HalfDuplex of false fails even if the
            // validator result was ignored.
            if (!HalfDuplex)
            {
                throw new NotSupportedException("Duplex Mode is not supported!");
            }

            // Bits to transfer in hardware is read + write bits.
            this.BitsPerTransfer = this.BitsPerReadWord + this.BitsPerWriteWord;

            //Apply SPI Settings
            this.ApplySettings();

            // The read count is a local copy so the combined path can raise it without changing
            // the ReadWordCount property.
            int readWordsCount = this.ReadWordCount;
            int writeWordsCount = this.writeWordCount;

            // If the writeWordCount maxed out (not set by the user) and the writebytes are set then we will assume that we are going to write all bytes
            if (writeWordsCount < 0 && this.writeBytes != null)
            {
                // Integer division drops a partial trailing word, e.g. 7 bytes at 16 bits per word
                // (2 bytes) gives 3 words.
                writeWordsCount = this.writeBytes.Length / ((int)Math.Ceiling((double)this.BitsPerWriteWord / 8));
            }

            // If the writeBytes == null and the writeWordCount > 0 they the user gave us a header for the write transaction, so instantiate the writeBytes array to that length
            if (this.writeBytes == null)
            {
                // Allocates an all-zero header buffer sized from the word count, e.g. 4 words at
                // 24 bits gives 12 bytes.
                this.writeBytes = new byte[writeWordsCount * ((int)Math.Ceiling((double)this.BitsPerWriteWord / 8))];

                // With MosiIdleHigh, the new buffer is filled with 0xFF instead of being left as
                // zeros.
                if (this.MosiIdleHigh)
                {
                    this.writeBytes.Fill(0xFF, 0);
                }
            }



            // Write operation only
            if (writeWordsCount > 0 && readWordsCount <= 0)
            {
                // Write-only path: every word ends with chip select released, and Result is set to
                // an empty array.
                var bytesPerWord = (int)Math.Ceiling((double)this.BitsPerWriteWord / 8);
                var wordBytes = new byte[bytesPerWord];


                // Allocate the readBytes buffer
                this.readBytes = new byte[0];

                // Do Write
                for (int i = 0; i < writeWordsCount; i++)
                {
                    // The word is copied fresh on each pass before being reversed in place, so the
                    // shared wordBytes buffer never carries an earlier reversal forward.
                    Array.Copy(this.writeBytes, i * wordBytes.Length, wordBytes, 0, wordBytes.Length);
                    // Byte order within each word is flipped before sending, e.g. {0x12, 0x34}
                    // goes out as {0x34, 0x12}.
                    Array.Reverse(wordBytes);

                    this.settings.CSHighAtCompletion = true;
                    this.Handle.SPI_Write(this.settings, wordBytes);
                }
            }
            // Read only operation
            else if (writeWordsCount <= 0)
            {
                // This branch also catches the case where both counts are zero or less, and then
                // it does no transfers.
                var bytesPerWord = (int)Math.Ceiling((double)this.BitsPerReadWord / 8);
                this.readBytes = new byte[this.ReadWordCount * bytesPerWord];

                // Do Read
                for (int i = 0; i < this.readWordCount; i++)
                {
                    this.settings.CSHighAtCompletion = true;

                    var tmpData = this.Handle.SPI_Read(this.settings, bytesPerWord);
                    // Reversing after the read puts the word back in the same byte order that
                    // writes use.
                    Array.Reverse(tmpData);
                    Array.Copy(tmpData, 0, this.readBytes, i * bytesPerWord, bytesPerWord);
                }
            }
            // Read and Write operation
            else
            {
                // Write/Read
                var writeBytesPerWord = (int)Math.Ceiling((double)this.BitsPerWriteWord / 8);
                var readBytesPerWord = (int)Math.Ceiling((double)this.BitsPerReadWord / 8);

                var wordBytes = new byte[writeBytesPerWord];

                // Every written word is paired with a read. If there are more writes than reads,
                // the loop runs once per write. For example, 3 writes and 1 read give 3 cycles.
                if (writeWordsCount > readWordsCount)
                {
                    readWordsCount = writeWordsCount;
                }

                this.readBytes = new byte[readWordsCount * readBytesPerWord];

                // The old length is kept so that padding fills only bytes added by the resize.
                int oldWriteBytesAmount = this.writeBytes.Length;

                // Grows or shrinks the writeBytes field itself, so WriteBytes afterwards returns
                // the padded array. For example, 1 word of 16 bits with 3 reads grows it from 2 to
                // 6 bytes, and the extra words are sent as padding.
                Array.Resize(ref this.writeBytes, readWordsCount * (int)Math.Ceiling((double)this.BitsPerWriteWord / 8));

                if (this.MosiIdleHigh)
                {
                    // Fills only from the old length onward, so the caller's data bytes are kept.
                    this.writeBytes.Fill(0xFF, oldWriteBytesAmount);
                }

                // Do Write
                for (int i = 0; i < readWordsCount; i++)
                {
                    Array.Copy(this.writeBytes, i * writeBytesPerWord, wordBytes, 0, wordBytes.Length);

                    // Chip select stays asserted after the write so that the following read is in
                    // the same frame.
                    this.settings.CSHighAtCompletion = false;
                    Array.Reverse(wordBytes);
                    this.Handle.SPI_Write(this.settings, wordBytes);


                    // Chip select is released only after the read, ending the write-then-read
                    // frame for this word.
                    this.settings.CSHighAtCompletion = true;
                    var result = this.Handle.SPI_Read(this.settings, readBytesPerWord);
                    Array.Reverse(result);
                    Array.Copy(result, 0, this.readBytes, i * readBytesPerWord, readBytesPerWord);
                }


                // Trims the result back to the requested ReadWordCount. For example, 3 cycles of
                // 2-byte reads with ReadWordCount 1 keep only the first 2 bytes.
                Array.Resize(ref this.readBytes, this.ReadWordCount * (int)Math.Ceiling((double)this.BitsPerReadWord / 8));
            }


            return;
        }


        /// <summary>
        /// The settings are copied so that ApplySettings and chip-select changes on the clone do
        /// not change the original's settings.
        /// </summary>
        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);

            ((HsdacSpiWriteReadHandler)clone).settings = new SPI_Settings(this.settings);
        }

        /// <summary>
        ///     Initializes the Transaction with the required validators, this
        ///     function should be overriden by children for any transaction-
        ///     specific validation (Resolution, frequency, data, etc).
        /// </summary>
        protected override void CreateValidators()
        {

            // Exact supported rates pass unchanged. Anything else is coerced: values at or below
            // 500000 become 125000, values at or below 2000000 become 500000, and higher values
            // become 2000000. For example, 1000000 becomes 500000, 300000 becomes 125000 and 50000
            // becomes 125000.
            this.ApplyValidator(() => this.SerialClockHz, (item) =>
            {
                int val = item.GetValue<int>();
                if (val == 2000000 || val == 500000 || val == 125000)
                {
                    return ValidationResult.Success;
                }
                else if (val <= 2000000)
                {
                    if (val <= 500000)
                    {
                        return new CoercedValidationResult("Clock frequency set to 125KHz", 125000);
                    }
                    else
                    {
                        return new CoercedValidationResult("Clock frequency set to 500KHz", 500000);
                    }
                }
                else
                {
                    return new CoercedValidationResult("Clock frequency set to 2MHz", 2000000);
                }
            });

            // Any non-zero delay is coerced to 0 with a warning message rather than rejected.
            this.ApplyValidator(() => this.CSDelayCycles, (item) =>
            {
                var val = item.GetValue<int>();

                if (val == 0)
                {
                    return ValidationResult.Success;
                }
                else
                {
                    return new CoercedValidationResult("The timing between words cannot be controlled, '0' is the only valid value.", 0);
                }
            });

            // Only mode 0 is accepted, and other values are coerced to it.
            this.ApplyValidator(() => this.CSMode, (item) =>
            {
                var val = item.GetValue<int>();

                if (val == 0)
                {
                    return ValidationResult.Success;
                }
                else
                {
                    return new CoercedValidationResult("The only chip select mode supported is 'toggle-per-word'.", 0);
                }
            });

            // Only bus 0 is accepted, and other values are coerced to it.
            this.ApplyValidator(() => this.Bus, (item) =>
            {
                var val = item.GetValue<int>();

                if (val == 0)
                {
                    return ValidationResult.Success;
                }
                else
                {
                    return new CoercedValidationResult("Only bus '0' is supported.", 0);
                }
            });

            // Unlike the coercing validators, false here gives an error result and nothing is
            // coerced.
            this.ApplyValidator(() => this.HalfDuplex, (item) =>
            {
                return item.GetValue<bool>() ? ValidationResult.Success :
                    new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.NotSupported,
                    "Only works in half duplex mode 'write-then-read'.");
            });

            // A multiple of 8 keeps the ceiling-based bytes-per-word exact, so no partial byte is
            // transferred.
            this.ApplyValidator(() => BitsPerReadWord, (item) =>
            {
                return item.GetValue<int>() % 8 == 0 ? ValidationResult.Success :
                    new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.NotSupported,
                    "Read word bits must be a multiple of 8");
            });

            // BitsPerTransfer is overwritten in DoProtocolOperation with the read bits plus the
            // write bits.
            this.ApplyValidator(() => this.BitsPerTransfer, (item) =>
            {
                return item.GetValue<int>() % 8 == 0 ? ValidationResult.Success :
                    new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.NotSupported,
                    "Transfer bits must be a multiple of 8");
            });

            // The same multiple-of-8 rule as for reads, because writes are split into whole bytes
            // per word.
            this.ApplyValidator(() => BitsPerWriteWord, (item) =>
            {
                return item.GetValue<int>() % 8 == 0 ? ValidationResult.Success :
                    new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.NotSupported,
                    "Write word bits must be a multiple of 8");
            });
        }


        #region Helpers

        /// <summary>
        /// Called at the start of each DoProtocolOperation, so configuration changes take effect on
        /// the next transfer.
        /// </summary>
        private void ApplySettings()
        {
            this.settings.ClockFrequency = this.SerialClockHz;
            // CSIndex is zero-based here and ChipSelect is one higher, e.g. CSIndex 0 selects 1.
            this.settings.ChipSelect = this.CSIndex + 1;
            this.settings.ClockPolarity = this.Cpol ? SPI_Settings.IdleStates.High : SPI_Settings.IdleStates.Low;
            this.settings.WireCount = this.ThreeWire ? SPI_Settings.WireCounts.Three_Wire : SPI_Settings.WireCounts.Four_Wire;
            // Cpha decides both the transmit edge and the input sampling time.
            this.settings.TransmitClock = this.Cpha ? SPI_Settings.TransmitClocks.Leading_Clock : SPI_Settings.TransmitClocks.Trailing_Clock;
            this.settings.InputSamplingTime = this.Cpha ? SPI_Settings.InputSamplingTimes.At_Middle : SPI_Settings.InputSamplingTimes.At_End;

            this.settings.AddressWidth = -1;
            this.settings.DataWidth = -1;
        }

        #endregion
        #endregion
    }
}
