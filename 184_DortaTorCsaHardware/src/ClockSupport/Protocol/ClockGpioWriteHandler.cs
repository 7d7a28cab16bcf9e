/*
 * Does a read-modify-write on one GPIO port byte, changing only the bits selected by the low byte
 * of PortMask. Without Toggle, the masked bits take their values from Data; with Toggle, each
 * masked bit flips wherever Data has a 1. A validator clips Data to its low byte.
 */
namespace DortaTor.Csa.Hardware.ClockSupport.Protocol
{
    using System.Linq.Expressions;
    using System.Numerics;
    using DortaTor.Csa.Config;
    using DortaTor.Csa.Hardware.ClockSupport.DriverInterface;
    using DortaTor.Csa.Hardware.Protocol;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// GPIO Write
    /// </summary>
    [ContextName(typeof(IGpioWriteHandler))]
    public class ClockGpioWriteHandler : ClockGpioBaseHandler, IGpioWriteHandler
    {
        /// <inheritdoc/>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, ScriptBase16 = true)]
        public BigInteger Data { get; set; }

        /// <inheritdoc/>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 3)]
        public bool Toggle { get; set; }

        /// <inheritdoc/>
        protected override void DoProtocolOperation()
        {
            // Masking to the low byte first keeps both BigInteger-to-int casts within range.
            int data = (int)(this.Data & 0xFF);
            int pm = (int)(this.PortMask & 0xFF);
            byte curr = RaldarenClockEval.GetPortValue(this.Handle, this.NativePort);

            if (!this.Toggle)
            {
                // First sets the masked bits that are 1 in Data, then clears the masked bits that
                // are 0 in Data; e.g. curr 0xF0, Data 0x05, mask 0x0F gives 0xF5.
                curr |= (byte)(data & pm);
                curr &= (byte)(data | ~pm);
            }
            else
            {
                // Example: curr 0xF5, Data 0x05, mask 0x0F gives 0xF0.
                curr ^= (byte)(data & pm);
            }

            RaldarenClockEval.SetPortValue(this.Handle, this.NativePort, curr);
        }

        /// <inheritdoc/>
        protected override void CreateValidators()
        {
            base.CreateValidators();

            this.ApplyValidator<BigInteger>(() => this.Data, item =>
            {
                BigInteger value = item.GetValue<BigInteger>();

                if (((value & 0xFF) != value))
                {
                    // Coerces the value instead of rejecting it, so 0x1AB becomes 0xAB.
                    return new CoercedValidationResult("Data cannot be greater than 0xFF", value & 0xFF);
                }

                return ValidationResult.Success;
            });
        }
    }
}
