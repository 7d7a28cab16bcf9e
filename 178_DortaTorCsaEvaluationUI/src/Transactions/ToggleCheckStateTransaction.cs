/*
 * Scriptable transaction that starts or stops state polling on the hardware state control of its
 * context node. Unlike the auto-apply toggle, only the context node itself is checked, so a child
 * node of a controller makes it throw. A control that cannot check state gets only a trace
 * message.
 */
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System;

namespace DortaTor.Csa.Evaluation.UI.Transactions
{
    [Transaction(IsScriptable = true, ScriptedName = "CheckState",
        UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Enables or disables the device polling state.")]
    public class ToggleCheckStateTransaction : Transaction, IContextAware
    {
        /// <summary>
        /// The context
        /// </summary>
        private IObjectNode context;
        /// <summary>
        /// Initializes a new instance of the <see cref="ToggleCheckStateTransaction"/> class.
        /// </summary>
        public ToggleCheckStateTransaction() : base(true)
        { }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public IObjectNode Context
        {
            get
            {
                // The context field is guarded by the base LockObject for both reading and
                // writing.
                lock (LockObject)
                {

                    return context;
                }
            }
            set
            {
                lock (LockObject)
                {

                    context = value;
                }
            }
        }

        /// <summary>
        /// Performs the actual work
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Context could not be resolved as hardware state controller!</exception>
        protected override void DoInvoke()
        {
            // A null context also fails the type test and leads to the exception.
            if (!(Context is IHardwareStateControllable hwStateControllable))
            {
                throw new InvalidOperationException("Context could not be resolved as hardware state controller!");
            }

            IHardwareStateControl hwStateControl =
                hwStateControllable.StateControl;

            if (!hwStateControl.CanCheckState)
            {
                TraceLogger.WriteLine("Device does not support CheckState!");
                return;
            }

            // AllowStatePolling is set before each stop or start, so the flag already matches the
            // requested state when the call runs.
            if (hwStateControl.IsPollingState)
            {
                hwStateControl.AllowStatePolling = false;
                hwStateControl.StopPollingState();
            }
            else
            {
                hwStateControl.AllowStatePolling = true;
                hwStateControl.StartPollingState();
            }
        }
    }
}
