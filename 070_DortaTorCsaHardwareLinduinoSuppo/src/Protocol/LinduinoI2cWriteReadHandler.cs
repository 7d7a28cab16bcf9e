namespace DortaTor.Csa.Hardware.LinduinoSupport.Protocol
{
    using System;
    using System.Linq.Expressions;
    using System.IO.Ports;
    using System.Text;
    using DortaTor.Csa.Config;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Hardware.Exceptions;
    using DortaTor.Csa.Hardware.Interfaces;
    using DortaTor.Csa.Hardware.Protocol;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.Validation;
    using System.Collections.Generic;
    using System.Linq;
    using System.Globalization;

    /// <summary>
    /// I2C transaction for the Linduino 328P compatible device
    /// </summary>
    [ContextName(typeof(II2CWriteReadHandler))]
    public class LinduinoI2cWriteReadHandler : ProtocolHandler,
                                               II2CWriteReadHandler
    {
        /// <summary>
        /// Maximum write string length is 64 characters
        /// </summary>
        protected const Int32 MaxWriteChars = 64;

        /// <summary>
        /// This stays null until a read runs, and it is replaced with a new array on each read.
        /// </summary>
        private byte[] readBytes = null;
        private SerialPort port = null;
        private Int32 bufferSize;

        /// <summary>
        /// Gets or sets the I2C Bus number (Zero or One)
        /// </summary>
        [ConfigValidate]
        public Int32 Bus {get; set;}

        /// <summary>
        /// Gets or sets whether the stop condition is left out at the end of the transfer (repeated start).
        /// </summary>
        /// <value>
        /// True if no stop condition is sent; otherwise, false.
        /// </value>
        public bool RepeatStart
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the result bytes
        /// </summary>
        public Byte[] Result
        {
            get { return this.readBytes; }
        }

        /// <summary>
        /// Gets or sets the I2C serial clock frequency
        /// </summary>
        [ConfigValidate]
        public Int32 SerialClockHz {get;set;}
        
        /// <summary>
        /// Gets or sets the Slave device address
        /// </summary>
        [ConfigValidate]
        public Int32 SlaveAddress {get;set;}

        /// <summary>
        /// Gets or sets write bytes
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptBase16 = true, ScriptOrder = 0)]
        public Byte[] WriteBytes {get;set;}

        /// <summary>
        /// Gets or sets the number of bytes to write
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public Int32 WriteCount{get; set;}

        /// <summary>
        /// Gets or sets the number of bytes to read
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public Int32 ReadCount { get;  set;}

        /// <summary>
        /// Gets or sets the clock duty cycle in percent
        /// </summary>
        [ConfigValidate]
        public Int32 DutyCycle { get; set; } = 50;

        /// <summary>
        /// When the protocol manager is locked retrieves the serial communications port
        /// </summary>
        protected override void OnLocked()
        {
            ISerialPortProvider serialProvider;
            if (this.Controller.TryGetInterface(out serialProvider))
            {
                this.port = serialProvider.Port;
                // NativeBufferSize caps how many command characters are sent before a reply is
                // awaited.
                this.bufferSize = serialProvider.NativeBufferSize;
            }
        }

        /// <summary>
        /// When the protocol manager is being unlocked releases the serial communications port
        /// </summary>
        protected override void OnUnlocking()
        {
            this.port = null;
        }

        /// <summary>
        /// Initializes the SerialClockHz, Bus, DutyCycle and SlaveAddress validators
        /// </summary>
        protected override void CreateValidators()
        {
            this.ApplyValidator<Int32>(() => this.SerialClockHz, item =>
            {
                var freq = item.GetValue<Int32>();

                if (freq != 100000)
                {
                    return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid, $"I2C clock frequency {freq} was out of range. Only {100000}Hz Speed available");
                }

                return ValidationResult.Success;
            });



            this.ApplyValidator<Int32>(() => this.Bus, (item) =>
            {
                var bus = item.GetValue<Int32>();
                if (bus > 1 || bus < 0)
                {
                    return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid,
                    $"Only I2C Bus 0 or 1 is supported for this controller, {bus} is invalid.");
                }

                return ValidationResult.Success;
            });

            this.ApplyValidator<Int32>(() => this.DutyCycle, (item) =>
            {
                if (item.GetValue<Int32>() != 50)
                {
                    return new CoercedValidationResult($"Only a 50% duty cycle is supported, value was coerced", 50);
                }

                return ValidationResult.Success;
            });

            this.ApplyValidator<Int32>(() => this.SlaveAddress, item =>
            {
                var slave = item.GetValue<Int32>();

                // Addresses are 7-bit and shifted left one place on the wire, so anything above
                // 0x7F would not fit in a byte.
                if (slave > 0x7F)
                {
                    return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid, $"Slave Address 0x{slave:X} is invalid, must be between 0x0 and 0x7F.");
                }

                return ValidationResult.Success;
            });
        }

        /// <summary>
        /// Performs the protocol operation
        /// </summary>
        protected override void DoProtocolOperation()
        {
            try
            {
                // The counts select the transfer type. If neither count is positive, nothing is
                // sent.
                if (this.ReadCount <= 0 && this.WriteCount > 0)
                {
                    I2cWrite(this.RepeatStart);
                }
                else if (this.ReadCount > 0 && this.WriteCount <= 0)
                {
                    I2cRead(true, this.RepeatStart);
                }
                else if(this.ReadCount > 0 && this.WriteCount > 0)
                {
                    I2cWriteRead();
                }
            }
            catch (Exception ex)
            {
                // Serial, parse and NACK failures are all wrapped into a single hardware
                // exception.
                throw new Exception<HardwareExceptionArgs>(new LinduinoHardwareExceptionArgs(), "Exception during data transfer", ex);
            }
        }


        /// <summary>
        /// Performs the I2C write
        /// </summary>
        private void I2cWrite(bool repeatStart)
        {
            var builder = new StringBuilder(this.WriteCount * 3);
            builder.Append((this.Bus == 0 ? "MI" : "MX"));
            builder.Append("s");
            builder.Append("S");
            // This is the 7-bit address with the write bit clear. Example: 0x50 is sent as "A0".
            builder.AppendFormat("{0:X2}", (this.SlaveAddress << 1));

            for (var i = 0; i < Math.Min(this.WriteCount, this.WriteBytes.Length); i++)
            {
                // When the command nears bufferSize, the chunk is closed with "Z", sent, and its
                // reply is checked for a NACK before more bytes are added. This keeps each chunk
                // within the controller's buffer.
                if (builder.Length >= (bufferSize - 4))
                {
                    builder.Append("Z");
                    port.Write(builder.ToString());
                    var nack = port.ReadLine();

                    if (nack.Contains("N"))
                    {
                        throw new Exception<HardwareExceptionArgs>(new LinduinoHardwareExceptionArgs(), $"I2C NACK received during write!");
                    }
                    builder.Clear();
                }
                builder.Append("S");
                builder.AppendFormat("{0:X2}", this.WriteBytes[i]);
            }

            // Leaving out "p" omits the stop condition, so a repeated start can follow.
            if (!repeatStart)
            {
                builder.Append("p");
            }

            builder.Append("Z");
            port.Write(builder.ToString());
            // A reply containing "N" is treated as a NACK from the slave.
            var resp = port.ReadLine();

            if (resp.Contains("N"))
            {
                throw new Exception<HardwareExceptionArgs>(new LinduinoHardwareExceptionArgs(), $"I2C NACK received during write!");
            }
        }

        /// <summary>
        /// Performs the I2C read
        /// </summary>
        private void I2cRead(bool initiate, bool repeatStart)
        {
            var builder = new StringBuilder(10);
            // The array is sized by ReadCount. Each received line fills one byte.
            this.readBytes = new byte[this.ReadCount];

            if (initiate)
            {
                builder.Append((this.Bus == 0 ? "MI" : "MX"));
            }
            builder.Append("s");
            builder.Append("S");
            // This is the address with the read bit set. Example: 0x50 is sent as "A1".
            builder.AppendFormat("{0:X2}", (this.SlaveAddress << 1) | 1);


            this.port.Write(builder.ToString());

            //Queue reads ahead of the responses.
            //This seems to help the Linduino keep up with streaming talkbacks.

            int readsToReceive = 0;
            // All bytes except the last are fetched with "QZ". The final byte is fetched
            // separately with "RZ".
            int readsToSend = ReadCount - 1; //Don't do the last one yet, we're chunking.
            int i = 0;

            string ackString = "QZ";
            //Avoid sending too much--we may break the download protocol
            int STATUS_SIZE = ackString.Length + 1;

            while (i < this.ReadCount - 1)
            {
                while ((readsToSend > 0)
                    && ((readsToReceive+1)*STATUS_SIZE < bufferSize))
                {
                    this.port.Write(ackString);
                    readsToReceive++;
                    readsToSend--;
                }

                string response = this.port.ReadLine();
                // Each reply line holds one byte in hex. Text that is not valid hex makes
                // byte.Parse throw.
                readBytes[i++] = byte.Parse(response, System.Globalization.NumberStyles.AllowHexSpecifier);
                readsToReceive--;
            }

            // The final byte is read with a separate command, distinct from the queued "QZ" reads.
            this.port.Write("RZ");
            {
                var response = this.port.ReadLine();
                this.readBytes[i] = byte.Parse(response, System.Globalization.NumberStyles.AllowHexSpecifier);
            }

            builder.Clear();
            if (!repeatStart)
            {
                builder.Append("p");
            }
            builder.Append("Z");
            this.port.Write(builder.ToString());

            // The reply to the stop/terminator command is read and discarded so it does not stay
            // queued for the next transfer.
            this.port.ReadLine();
        }

        /// <summary>
        /// Performs the I2C write read.
        /// </summary>
        private void I2cWriteRead()
        {
            // The write never sends a stop, so the read that follows starts with a repeated start
            // on the same transfer. Bus selection is sent only once, by the write.
            this.I2cWrite(true);
            this.I2cRead(false, this.RepeatStart);
        }
    }
}
