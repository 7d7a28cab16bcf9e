/*
 * Scriptable transaction that switches auto apply on or off for the hardware state control reached
 * from its context node. The context node is used if it is itself hardware-state-controllable,
 * otherwise its parents are searched, and the context must be set through IContextAware before
 * invoking. Without such a controller the transaction throws, and a control that cannot auto apply
 * only gets a trace message.
 */
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using System;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.UI.Transactions
{
    [Transaction(IsScriptable = true, ScriptedName = "AutoApply", 
        UpdatesHardware = true, UpdatesDevice = true,UpdatesSoftware = true, HelpText = "Enables auto apply for the device to automatically apply register changes to the device.")]
    public class ToggleAutoApplyTransaction : Transaction, IContextAware
    {
        /// <summary>
        /// The context
        /// </summary>
        private IObjectNode context;
        /// <summary>
        /// Initializes a new instance of the <see cref="ToggleAutoApplyTransaction"/> class.
        /// </summary>
        public ToggleAutoApplyTransaction() : base(true)
        { }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public IObjectNode Context
        {
            get
            {
                // Context is read and written under the base transaction's LockObject, so these
                // accesses are serialized with any other code locking the same object.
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
            // The node itself is tried first and its ancestors only when it is not a controller;
            // the first matching parent wins.
            IHardwareStateControllable hwStateControllable = (Context as IHardwareStateControllable) ?? Context.FirstParentOfType<IHardwareStateControllable>();
            if (hwStateControllable == null)
            {
                throw new InvalidOperationException("Context could not be resolved as hardware state controller!");
            }

            IHardwareStateControl hwStateControl = hwStateControllable.StateControl;

            if (!hwStateControl.CanAutoApply)
            {
                TraceLogger.WriteLine("Device does not support AutoApply!");
                return;
            }

            // Each invocation flips the current state, so two runs restore the starting state.
            if (hwStateControl.IsAutoApplyActive)
            {
                hwStateControl.DeactivateAutoApply();
            }
            else
            {
                hwStateControl.ActivateAutoApply();
            }
        }
    }
}
