/*
 * Runs one I2C transaction to SlaveAddress through a driver handle that is taken from the
 * controller when the handler is locked and reset when it is unlocked. WriteBytes is cut to
 * WriteCount bytes. If ReadCount is set, those bytes go with a read of ReadCount bytes, and the
 * returned bytes become the transaction result. If only WriteCount is set, the bytes are written.
 * If neither is set, an error is thrown. Before each transfer, the driver bus speed is set from
 * SerialClockHz, and validators constrain the duty cycle, address and clock.
 */
namespace DortaTor.Csa.Hardware.ClockSupport.Protocol
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Numerics;
    using DortaTor.Csa.Config;
    using DortaTor.Csa.Hardware.ClockSupport.DriverInterface;
    using DortaTor.Csa.Hardware.Protocol;
    using DortaTor.Csa.Remoting;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// I2C with NBytes transaction
    /// </summary>
    [ContextName(typeof(II2CWriteReadHandler))]
    public class ClockI2CWriteReadHandler : ProtocolHandler, II2CWriteReadHandler
    {
        /// <summary>
        /// Assigned only by the two read branches; a write-only transaction leaves it as it was.
        /// </summary>
        byte[] result;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClockI2CWriteReadHandler"/> class.
        /// </summary>
        public ClockI2CWriteReadHandler()
        {
            // With both counts at zero, DoProtocolOperation throws until at least one of them is
            // set.
            this.WriteCount = 0;
            this.ReadCount = 0;
        }

        /// <inheritdoc />
        [ConfigValidate]
        public int SerialClockHz { get; set; }

        /// <inheritdoc />
        [ConfigValidate]
        public int DutyCycle { get; set; }

        /// <inheritdoc />
        [ConfigValidate]
        public int SlaveAddress { get; set; }

        /// <inheritdoc />
        public bool RepeatStart { get; set; }

        /// <inheritdoc />
        [ConfigValidate]
        public int Bus { get; set; }

        /// <inheritdoc />
        [TransactionProperties(IsScriptable = true, ScriptBase16 = true, ScriptOrder = 0)]
        public byte[] WriteBytes
        {
            get => this.writeBytes;
            set => this.writeBytes = value;
        }

        /// <inheritdoc />
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public int WriteCount { get; set; }

        /// <inheritdoc />
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public int ReadCount { get; set; }

        byte[] ITransactionResult<byte[]>.Result => this.result;

        byte[] writeBytes;

        /// <summary>
        /// Gets or sets the handle to the device.
        /// </summary>
        protected int Handle { get; set; }

        /// <inheritdoc/>
        protected override void OnLocked()
        {
            // If the controller offers no handle provider, Handle keeps its previous value.
            if (this.Controller.TryGetInterface(out DortaTor.Csa.Hardware.ClockSupport.DriverInterface.IDriverHandleProvider provider))
            {
                this.Handle = provider.LowLevelHandle;
            }
        }

        /// <inheritdoc/>
        protected override void OnUnlocking()
        {
            // -1 marks that no driver handle is held while unlocked.
            this.Handle = -1;
        }

        /// <inheritdoc/>
        protected override void DoProtocolOperation()
        {
            // A null array counts as empty, and Take clips to what exists: bytes {0x10,0x20,0x30}
            // with WriteCount 2 send {0x10,0x20}; WriteCount 5 sends all three; a negative count
            // sends none.
            byte[] toSend = (this.writeBytes ?? Array.Empty<byte>()).Take(this.WriteCount).ToArray();

            // When both counts are set, the read call sends the write bytes before it reads, so
            // the device sees them once.
            if (this.ReadCount > 0 && this.WriteCount > 0)
            {
                // The speed is applied before every transfer, so a changed SerialClockHz takes
                // effect on the next operation.
                this.SetClockSpeed();
                // Convert.ToByte throws for an address outside 0 to 255; the validator keeps the
                // upper end at 0x7F.
                this.result = RaldarenClockEval.I2CRead(this.Handle, Convert.ToByte(this.SlaveAddress), toSend, this.ReadCount);
            }
            else if (this.ReadCount > 0)
            {
                this.SetClockSpeed();
                // WriteCount is zero here, so toSend is empty and only the read takes place.
                this.result = RaldarenClockEval.I2CRead(this.Handle, Convert.ToByte(this.SlaveAddress), toSend, this.ReadCount);
            }
            else if (this.WriteCount > 0)
            {
                this.SetClockSpeed();
                // No bytes are read back, so result is not updated.
                RaldarenClockEval.I2CWrite(this.Handle, Convert.ToByte(this.SlaveAddress), toSend);
            }
            else
            {
                // Also reached when both counts are negative, since only positive counts select a
                // branch.
                throw new InvalidOperationException("Write and Read Count cannot both be 0.");
            }
        }

        /// <inheritdoc/>
        protected override void CreateValidators()
        {
            this.ApplyValidator(() => this.DutyCycle, item =>
            {
                int duty = item.GetValue<int>();

                // Accepts 1 to 100 inclusive as a percentage; 0 and 101 both fail.
                if (duty > 100 || duty < 1)
                {
                    string message = $"Duty cycle {duty} is invalid, must be between 1 and 100 it is a percentage.";

                    return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.Error, message);
                }

                return ValidationResult.Success;
            });

            this.ApplyValidator(() => this.SlaveAddress, item =>
            {
                int slave = item.GetValue<int>();

                // 0x7F is the largest 7-bit address, so 0x80 yields "Slave Address 0x80 is
                // invalid".
                if (slave > 127)
                {
                    string message = $"Slave Address 0x{slave:X} is invalid, must be between 0x0 and 0x7F.";
                    return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.Error, message);
                }

                return ValidationResult.Success;
            });

            this.ApplyValidator(() => this.SerialClockHz, item =>
            {
                int serialClock = item.GetValue<int>();

                // Only these two exact rates pass, so 200000 is rejected even though it lies
                // between them.
                if (serialClock != 400_000 && serialClock != 100_000)
                {
                    string message = string.Format(
                        "I2C clock frequency {0} was out of range. Please use {1} for Low Speed or {2} for High Speed.",
                        serialClock,
                        100_000,
                        400_000);

                    return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.Error, message);
                }

                return ValidationResult.Success;
            });
        }

        /// <summary>
        /// Maps the rate to the driver's speed code: 100000 or less gives 0, anything higher gives
        /// 1, so 400000 selects 1.
        /// </summary>
        private void SetClockSpeed()
        {
            if (this.SerialClockHz <= 100_000)
            {
                RaldarenClockEval.I2CSetSpeed(this.Handle, 0);
            }
            else
            {
                RaldarenClockEval.I2CSetSpeed(this.Handle, 1);
            }
        }
    }
}
