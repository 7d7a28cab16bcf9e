using System.Linq;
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
        /// <summary>
        /// Sets a public property of the sequence by name (case ignored), converting the value to its type.
        /// </summary>
        /// <returns>False when the sequence has no such writable property or the value does not convert.</returns>
        public bool TryConfigure(string name, object value)
        {
            var property = this.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
                .FirstOrDefault(p => p.CanWrite && p.GetIndexParameters().Length == 0 && string.Equals(p.Name, name, System.StringComparison.OrdinalIgnoreCase));
            if (property == null)
            {
                return false;
            }

            try
            {
                var type = System.Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                var converted = value == null || type.IsInstanceOfType(value)
                    ? value
                    : type.IsEnum
                        ? System.Enum.Parse(type, value.ToString(), true)
                        : System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
                property.SetValue(this, converted);
                return true;
            }
            catch (System.Exception ex) when (ex is System.FormatException || ex is System.InvalidCastException || ex is System.OverflowException || ex is System.ArgumentException)
            {
                return false;
            }
        }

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
