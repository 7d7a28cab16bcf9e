/*
 * Drives GPIO outputs over the serial port. Port 0 is a group of six pins written as one command
 * string with one entry per masked pin, and port 1 with mask 1 is a single pin set by a one-letter
 * command. Validators limit Data by port and reject Toggle. The Comm port is taken by the base
 * handler's OnLocked.
 */
using System;
using System.Text;
using DortaTor.Csa.Config;
using DortaTor.Csa.Hardware.Protocol;
using System.Numerics;
using DortaTor.Csa.Transactions;
using System.Linq.Expressions;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Hardware.LinduinoSupport.Protocol
{
    [ContextName(typeof(IGpioWriteHandler))]
    public class LinduinoGpioWriteHandler : LinduinoGpioBaseHandler,
                                            IGpioWriteHandler
    {
        /// <summary>
        /// Initializes a new instance of the transaction.
        /// </summary>
        public LinduinoGpioWriteHandler() { }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>The data.</value>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, ScriptBase16 = true)]
        public BigInteger Data { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the pins are toggled.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 3)]
        public Boolean Toggle { get; set; }

        /// <summary>
        /// Will send the single command depending on the port number and port mask.
        /// </summary>
        protected override void DoProtocolOperation()
        {
            // Port 0 uses only the low six bits of PortMask and Data.
            if (this.Port == 0)
            {
                this.DoShieldPins();
            }
            else if (this.Port == 1 && this.PortMask == 1)
            {
                // Sends "g" when the masked bit is clear and "G" when it is set. Any other port or
                // mask combination sends nothing.
                this.Comm.Write((this.Data & this.PortMask) == 0 ? "g" : "G");
            }
        }

        protected override void CreateValidators()
        {
            // The range checked depends on Port, so Port must be set before Data is validated.
            this.ApplyValidator(() => this.Data, item =>
                                                 {
                                                     BigInteger data = item.GetValue<BigInteger>();

                                                     if (Port == 0)
                                                     {
                                                         // Port 0 data is limited to 0 through 63. Port 1
                                                         // data is limited to 0 or 1. No other port number
                                                         // gets a range check.
                                                         if (data > 63 || data < 0)
                                                         {
                                                             // Data outside 0 through 63 (0x3F) is rejected for
                                                             // port 0.
                                                             return new ValidationResult(ValidationMessageType.Error,
                                                                                         ValidationMessageCode.ValueInvalid,
                                                                                         "The data must be less than '0x3F' or greater than '0'");
                                                         }
                                                     }

                                                     // For port 1, Data must be 0 or 1.
                                                     if (Port == 1)
                                                     {
                                                         if (data > 1 || data < 0)
                                                         {
                                                             return new ValidationResult(ValidationMessageType.Error,
                                                                                         ValidationMessageCode.ValueInvalid,
                                                                                         "The data must be '1' or '0'");
                                                         }
                                                     }

                                                     return ValidationResult.Success;
                                                 });

            // Only Toggle false passes; any true value is reported as an error.
            this.ApplyValidator<Boolean>(() => this.Toggle,
                                         item => item.GetValue<Boolean>() == false ? ValidationResult.Success
                                                                                   : new ValidationResult(ValidationMessageType.Error,
                                                                                                          ValidationMessageCode.ValueInvalid,
                                                                                                          "GPIO Toggling is not Supported"));
        }

  

        /// <summary>
        /// Walks mask and data together, one bit at a time, from bit 0 up. For example, mask 5
        /// (binary 101) and data 4 (binary 100) give "K00" for bit 0 and "K12" for bit 2, so
        /// "K00K12" is sent.
        /// </summary>
        private void DoShieldPins()
        {
            // The explicit BigInteger-to-Int32 casts throw OverflowException for values outside
            // the Int32 range.
            var mask = (Int32)this.PortMask;
            var data = (Int32)this.Data;

            var builder = new StringBuilder();
            // Only six bits are examined, so mask bits above bit 5 are ignored.
            for (int i = 0; i < 6; i++)
            {
                if ((mask & 1) != 0)
                {
                    builder.Append((data & 1) != 0 ? "K1" + i : "K0" + i);
                }

                mask = mask >> 1;
                data = data >> 1;
            }

            // The whole command is sent in a single write, and no reply is read.
            this.Comm.Write(builder.ToString());
        }
    }
}
