/*
 * Carries out an I2C write/read transaction on top of the USB board interface. It takes the board
 * interface from its controller while locked, then issues a write, a read, or a write followed by
 * a read, depending on WriteCount and ReadCount. The configured clock rate, bus and slave address
 * are checked by the validators registered in CreateValidators.
 */
using System;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Config;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Protocol;
using System.Linq.Expressions;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Hardware.UsbiSupport.Protocol
{
    [ContextName(typeof (II2CWriteReadHandler))]
    public class UsbiI2CWriteReadHandler : ProtocolHandler, II2CWriteReadHandler
    {
        /// <summary>
        /// Both counts start at 0, so DoProtocolOperation throws until at least one of them is set.
        /// </summary>
        public UsbiI2CWriteReadHandler()
        {
            WriteCount = 0;
            ReadCount = 0;
        }

        [ConfigValidate]
        public int SerialClockHz { get; set; }
        [ConfigValidate]
        public int DutyCycle { get; set; }
        [ConfigValidate]
        public int SlaveAddress { get; set; }

        public bool RepeatStart { get; set; }

        [ConfigValidate]
        public int Bus { get; set; }

        [TransactionProperties(IsScriptable = true, ScriptBase16 = true, ScriptOrder = 0)]
        public byte[] WriteBytes
        {
            get { return writeBytes; }
            set { writeBytes = value; }
        }
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public int WriteCount { get; set; }
        
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public int ReadCount { get; set; }

        /// <summary>
        /// Holds the bytes from the most recent read. A write-only operation leaves the previous
        /// value in place.
        /// </summary>
        byte[] ITransactionResult<byte[]>.Result
        {
            get { return result; }
        }

        protected override void OnLocked()
        {
            // Captures the board interface for use while locked, and OnUnlocking clears it again.
            Controller.TryGetInterface(out handle);
        }

        protected override void OnUnlocking()
        {
            handle = null;
        }
        protected override void DoProtocolOperation()
        {
            if (ReadCount > 0 && WriteCount > 0)
            {
                // Only the first WriteCount bytes are sent. A WriteCount larger than the array
                // sends all of it, so 3 bytes with WriteCount 5 sends 3. The read then follows as
                // a separate request to the same address.
                handle.I2CWrite(writeBytes.Take(WriteCount).ToArray(), SlaveAddress, RepeatStart);
                result = handle.I2CRead(SlaveAddress, ReadCount);
            }
            else if (ReadCount > 0)
            {
                result = handle.I2CRead(SlaveAddress, ReadCount);
            }
            else if (WriteCount > 0)
            {
                handle.I2CWrite(writeBytes.Take(WriteCount).ToArray(), SlaveAddress, RepeatStart);
            }
            else
            {
                throw new InvalidOperationException("Write and Read Count cannot both be 0");
            }
        }
        protected override void CreateValidators()
        {
            ApplyValidator(() => SerialClockHz, item =>
            {
                const int maxSpeedStd = 400000; // I2C Fast-mode clock rate (400 kHz)
                const int maxSpeedFast = 1000000; // I2C Fast Clock rate
                // maxSpeed is 400000 for bus 0 and 1000000 otherwise, though the Bus validator
                // accepts only 0. Out-of-range values are coerced to the nearer limit, so 5000
                // becomes 10000 and 500000 on bus 0 becomes 400000.
                var maxSpeed = Bus == 0 ? maxSpeedStd : maxSpeedFast;
                var value = item.GetValue<int>();
                if (value > maxSpeed || value < 10000)
                {
                    return new CoercedValidationResult(String.Format("I2C clock frequency {0} was out of range.", value),
                       value < 10000 ? 10000 : maxSpeed);
                }
                return ValidationResult.Success;
            });
            ApplyValidator(() => Bus, item =>
            {
                var value = item.GetValue<int>();
                if (value != 0)
                {
                    return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid,
                        String.Format("Only I2C Bus 0 is supported for this controller, {0} is invalid.", value));
                }
                return ValidationResult.Success;
            });
            ApplyValidator(() => SlaveAddress, item =>
            {
                var value = item.GetValue<int>();
                // Rejects 0x51 and anything above 0x7F, the top of the 7-bit address range.
                if (value == 0x51)
                { // Reserved (SMBus)
                    return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid,
                        String.Format("Slave Address 0x{0:X} is protected use another address.", value));
                }
                else if (value > 0x7F)
                {
                    return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid,
                       String.Format("Slave Address 0x{0:X} is invalid, must be between 0x0 and 0x7F.", value));
                }
                return ValidationResult.Success;
            });
        }
        /// <summary>
        /// Backing store for WriteBytes, which DoProtocolOperation reads directly through Take.
        /// </summary>
        private byte[] writeBytes;
        private IADIUSBi handle;
        private byte[] result;
    }
}
