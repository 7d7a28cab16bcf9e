/*
 * Runs one I2C write, read or write-then-read transaction through the controller's IIO I2C device.
 * Configuration and scripted properties are set first. When the handler is locked it fetches the
 * I2C interface and selects the bus, context, speed and slave address. DoProtocolOperation then
 * treats the first entry of WriteBytes as the register address and the rest as data. Read bytes
 * are stored in Result, while the explicit ITransactionResult<bool> view reports whether the
 * device status showed success. Validators limit the bus to 0 or 1 and the slave address to seven
 * bits.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DortaTor.Csa;
using DortaTor.Csa.Config;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;
using Hardware.IIOSupport.Communication;
using Hardware.IIOSupport.Communication.Enumerations;
using Hardware.IIOSupport.Communication.Interfaces;
using Hardware.IIOSupport.InfoClasses;

namespace Hardware.IIOSupport.Protocol
{
    /// <summary>
    /// IIOI2CWriteReadHandler.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1124:DoNotUseRegions", Justification = "Regions add readability.")]
    [ContextName(typeof(II2CWriteReadHandler))]
    public class IIOI2CWriteReadHandler : IIOHandlerBase, II2CWriteReadHandler, ITransactionResult<bool>
    {
        /// <summary>
        /// Responses.
        /// </summary>
        private byte[] result;

        /// <summary>
        /// writeBytes.
        /// </summary>
        private byte[] writeBytes;

        /// <summary>
        /// success.
        /// </summary>
        private bool success;

        /// <summary>
        /// serialClockHz.
        /// </summary>
        private int serialClockHz;

        /// <summary>
        /// ICommunication interface for IIO I2Cs.
        /// </summary>
        private ICommunicationInterface communicationInterface;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public IIOI2CWriteReadHandler()
        {
            // Both counts start at zero, so a transaction with nothing set transfers nothing.
            this.WriteCount = 0;
            this.ReadCount = 0;
        }

        /// <inheritdoc/>
        [ConfigValidate]
        public int SerialClockHz
        {
            get
            {
                return this.serialClockHz;
            }

            set
            {
                if (this.serialClockHz != value)
                {
                    this.serialClockHz = value;
                }
            }
        }

        /// <inheritdoc/>
        [ConfigValidate]
        public int DutyCycle { get; set; }

        /// <inheritdoc/>
        [ConfigValidate]
        public int SlaveAddress { get; set; }

        /// <inheritdoc/>
        public bool RepeatStart { get; set; }

        /// <inheritdoc/>
        [TransactionProperties(IsScriptable = true, ScriptBase16 = true, ScriptOrder = 0)]
        public byte[] WriteBytes
        {
            get
            {
                return this.writeBytes;
            }

            set
            {
                this.writeBytes = value;
            }
        }

        /// <inheritdoc/>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public int WriteCount { get; set; }

        /// <inheritdoc/>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public int ReadCount { get; set; }

        /// <inheritdoc/>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 3)]
        [ConfigValidate]
        public int Bus { get; set; }

        /// <inheritdoc/>
        public byte[] Result
        {
            get
            {
                return this.result;
            }
        }

        #region ITransactionResult<bool>

        /// <inheritdoc />
        bool ITransactionResult<bool>.Result
        {
            get
            {
                return this.success;
            }
        }

        #endregion

        #region (Base Overrides, Protected)

        /// <inheritdoc />
        protected override void DoProtocolOperation()
        {
            // Convert.ToByte throws OverflowException for addresses above 255 or below zero; the
            // validator rejects values outside 0 to 127.
            byte i2CSlaveAddr = Convert.ToByte(this.SlaveAddress);

            // success starts as true, so a transaction that transfers nothing still reports
            // success.
            this.success = true;
            byte register;
            // With no write bytes there is no register byte, so any read uses register 0 and the
            // method returns before the write step.
            if (this.writeBytes == null || this.writeBytes.Length == 0)
            {
                if (this.ReadCount > 0)
                {
                    byte[] read = new byte[this.ReadCount];

                    this.success = this.communicationInterface.TryReadBytes(ref read, i2CSlaveAddr, 0);

                    this.result = read;
                }

                return;
            }
            else
            {
                register = this.writeBytes[0];
            }

            // Data is sent only when WriteCount is above one. WriteBytes {0x10, 0xAB, 0xCD} with
            // WriteCount 3 writes 0xAB 0xCD to register 0x10, while WriteCount 1 sends nothing and
            // only sets the register for the read below. The data length comes from WriteBytes,
            // not from WriteCount.
            if (this.WriteCount > 1)
            {
                byte[] write = new byte[this.writeBytes.Length - 1];
                Array.Copy(this.writeBytes, 1, write, 0, write.Length);
                this.success = this.communicationInterface.TryWriteBytes(write, i2CSlaveAddr, register);
            }

            // When both a write and a read run, success holds the combined outcome, so a failed
            // write is reported even if the read succeeds.
            if (this.ReadCount > 0)
            {
                byte[] read = new byte[this.ReadCount];

                this.success = this.communicationInterface.TryReadBytes(ref read, i2CSlaveAddr, register) && this.success;

                // Result is replaced only when a read runs, so a write-only transaction leaves
                // whatever an earlier read stored.
                this.result = read;
            }
        }

        /// <inheritdoc />
        protected override void OnLocked()
        {
            ICommunicationInterfaceProvider proProvider;
            // Without an interface provider from the controller, locking fails before any device
            // setting changes.
            if (!this.Controller.TryGetInterface(out proProvider))
            {
                throw new InvalidOperationException("Unable to resolve communication interface.");
            }

            // The cast requires the provider's I2C interface to be an IIOI2CDevice; any other type
            // throws InvalidCastException here.
            this.communicationInterface = (IIOI2CDevice)proProvider.GetCommunicationInterface(CommunicationProtocol.I2C);
            // The bus goes before ActiveContext because the context setter reloads attributes from
            // the channel that the bus names, such as i2c1 for Bus 1 on a device named I2C.
            this.communicationInterface.TargetBus = this.Bus;
            // ActiveContext is set before speed and address because it reloads the attributes
            // that the speed and address setters write to.
            this.communicationInterface.ActiveContext = this.ActiveContext;
            // Unless it equals the current speed, serialClockHz must be one of the device's
            // available speeds; otherwise the setter throws and locking fails.
            this.communicationInterface.TargetSpeed = this.serialClockHz;
            // The address write is skipped when the value matches the cached address.
            this.communicationInterface.TargetAddress = this.SlaveAddress;
        }

        /// <inheritdoc />
        protected override void CreateValidators()
        {
            this.ApplyValidator(() => this.Bus, (item) =>
            {
                var value = item.GetValue<int>();
                if (value > 1 || value < 0)
                {
                    return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.Error, string.Format("Only I2C Bus 0 or 1 is supported for this controller, {0} is invalid.", value));
                }

                return ValidationResult.Success;
            });

            this.ApplyValidator(() => this.SlaveAddress, (item) =>
            {
                var value = item.GetValue<int>();
                // Addresses outside 0 to 127 are reported as validation errors.
                if (value > 127 || value < 0)
                {
                    return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.Error, string.Format("Slave Address 0x{0:X} is invalid, must be between 0x0 and 0x7F.", value));
                }

                return ValidationResult.Success;
            });
        }

        /// <inheritdoc />
        protected override void OnUnlocking()
        {
        }
        #endregion
    }
}
