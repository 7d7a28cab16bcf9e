using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Remoting;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Devices.Sequences
{
    /// <summary>
    /// Base of every device sequence: a context transaction that runs against the device it is given as Context
    /// (named by its [ContextName]) and reports its problems through <see cref="Validation"/>.
    /// </summary>
    public abstract class DeviceSequenceTransaction : ContextTransaction
    {
        private IObjectNode context;
        private ValidationMessageProvider validation;

        protected DeviceSequenceTransaction()
        {
        }

        protected DeviceSequenceTransaction(bool isThreadSafe)
            : base(isThreadSafe)
        {
        }

        /// <summary>
        /// Gets or sets the device the sequence runs against.
        /// </summary>
        public override IObjectNode Context
        {
            get => this.context;
            set => this.context = value;
        }

        /// <summary>
        /// Gets or sets the standard role the sequence has on its device (Custom for none).
        /// </summary>
        public DeviceSequenceId SequenceId { get; set; }

        /// <summary>
        /// Gets the device of the context, when the context is a device.
        /// </summary>
        protected IDevice Device => this.context as IDevice;

        /// <summary>
        /// Gets the validation messages of the sequence, kept under the context's path.
        /// </summary>
        public ValidationMessageProvider Validation
        {
            get
            {
                if (this.validation == null)
                {
                    this.validation = ValidationMessageService.OpenProvider(this.context?.GetScriptingPath() ?? this.Name);
                }

                return this.validation;
            }
        }

        /// <summary>
        /// Gets whether the last run of the sequence (as a polled task, e.g. CheckState) failed; ClearError resets it.
        /// </summary>
        public PollingState PollingState => this.HasException ? PollingState.ExecutionFailed : PollingState.Succeeded;

        public override bool ValidateContext(IObjectNode target) => target is IDevice;

        /// <summary>
        /// Brings the board's GPIO pins to their levels (runs the context's WriteGpios sequence, when it has
        /// one) before the sequence talks to the board's chips; a failed write is thrown.
        /// </summary>
        protected void SetBoardLevels()
        {
            DeviceSequenceTransaction writeGpios = null;
            if (this.Device?.Sequences?.TryGetSequence(DeviceSequenceId.WriteGpios, out writeGpios) == true)
            {
                TransactionManager.ExecuteTransaction(writeGpios);
                writeGpios.TryThrow();
            }
        }

        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);
            ((DeviceSequenceTransaction)clone).validation = null;
        }
    }

    /// <summary>
    /// Outcome of the last run of a (polled) sequence.
    /// </summary>
    public enum PollingState
    {
        Succeeded,
        ExecutionFailed,
    }
}
