using System;
using System.Linq;

using DortaTor.Csa.Config;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;

using sdpApi1.Peripherals;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// Provides ADC read capabilities for the CSA/SDP-S.
    /// </summary>
    [ContextName(typeof(IAdcHandler))]
    public class CsaAdcReadHandler : ProtocolHandler, IAdcHandler, ITransactionResult<ushort[]>
    {
        private IAdc adc;
        private ushort[] readData;

        /// <summary>
        /// Gets or sets the requested ADC Sample Frequency (in Hz) for this capture.
        /// </summary>
        [TransactionProperties]
        public uint SampleFrequencyHz { get; set; }

        /// <summary>
        /// Gets or sets the ADC Channels to Capture.
        /// </summary>
        [TransactionProperties]
        public byte ChannelBitMask { get; set; }

        /// <summary>
        /// Gets or sets the number of samples to capture.
        /// </summary>
        [TransactionProperties]
        public int SampleCount { get; set; }

        /// <summary>
        /// Returns the samples from the most recent capture, or null if no capture has run on this
        /// instance.
        /// </summary>
        ushort[] ITransactionResult<ushort[]>.Result
        {
            get
            {
                return readData;
            }
        }

        /// <summary>
        /// See <see cref="ProtocolHandler.OnLocked" />.
        /// </summary>
        protected override void OnLocked()
        {
            // The ADC interface is fetched only while the handler is locked; DoProtocolOperation
            // relies on adc being non-null, and OnUnlocking clears it again.
            if (!Controller.TryGetInterface<IAdc>(out adc))
            {
                throw new Exception<ProtocolExceptionArgs>(new ProtocolExceptionArgs(), "Could not get the ADC object!");
            }
        }

        /// <summary>
        /// See <see cref="ProtocolHandler.OnUnlocking" />.
        /// </summary>
        protected override void OnUnlocking()
        {
            adc = null;
        }

        /// <summary>
        /// See <see cref="ProtocolHandler.CreateValidators" />.
        /// </summary>
        protected override void CreateValidators()
        {
            this.ApplyValidator(() => this.SampleFrequencyHz, this.ValidateSampleFrequency);
            this.ApplyValidator(() => this.ChannelBitMask, this.ValidateChannelBitmask);
            this.ApplyValidator(() => this.SampleCount, this.ValidateSampleCount);
        }

        /// <summary>
        /// See <see cref="ProtocolHandler.DoProtocolOperation" />.
        /// </summary>
        protected override void DoProtocolOperation()
        {
            // Rate and channel mask are set before the capture starts, so the capture uses the
            // values the validators have already coerced.
            adc.sampleRate = SampleFrequencyHz;
            adc.channel = ChannelBitMask;

            // readData is passed by ref and kept between captures, so doAdcCapture may fill a
            // buffer longer than SampleCount; the resize below trims it to exactly SampleCount
            // entries.
            adc.doAdcCapture(SampleCount, ref readData);

            // Need to cut down readData to match SampleCount, else it may be way longer, and we could get
            // results from the previous capture in the readData array that we do not want.
            Array.Resize<ushort>(ref readData, SampleCount);
        }

        /// <summary>
        /// See <see cref="ProtocolHandler.InitializeClone" />.
        /// </summary>
        protected override void InitializeClone(Transaction clone)
        {
            // The clone is given a null readData so that it does not share this handler's result
            // buffer and starts its first capture with no earlier samples.
            base.InitializeClone(clone);
            ((CsaAdcReadHandler)clone).readData = null;
        }

        private ValidationResult ValidateSampleFrequency(ConfigurationItem item)
        {
            // Requests above 1,500,000 Hz are clamped to that value, and 0 is raised to 1, so
            // 2,000,000 becomes 1,500,000.
            uint max = 1500000;
            uint req = item.GetValue<uint>();

            if (req > max || req < 1) // outside the bounds...
            {
                // Anything below 1 is coerced to 1, anything over max is clamped at max.
                return new CoercedValidationResult(
                    string.Format("ADC Sample Frequency {0} was out of range.", req),
                    req < 1 ? 1U : max);
            }

            return ValidationResult.Success;
        }

        private ValidationResult ValidateChannelBitmask(ConfigurationItem item)
        {
            // A mask of 0 would enable no channel, so it is coerced to 1, which enables one
            // channel.
            if(item.GetValue<byte>() < 1)
            {
                return new CoercedValidationResult("Atleast one channel must be enabled. (Value > 0)", 1); // coerce to a decimal value of 1
            }

            return ValidationResult.Success;
        }

        private ValidationResult ValidateSampleCount(ConfigurationItem item)
        {
            int max = Int32.MaxValue;
            int req = item.GetValue<int>();

            // Because req is an int, it can never exceed Int32.MaxValue, so only a request below 1
            // gets coerced, and it becomes 1.
            if(req > max || req < 1)
            {
                return new CoercedValidationResult("Sample count must be greater than 0 (32-bits)", req < 1 ? 1 : max);
            }

            return ValidationResult.Success;
        }
    }
}
