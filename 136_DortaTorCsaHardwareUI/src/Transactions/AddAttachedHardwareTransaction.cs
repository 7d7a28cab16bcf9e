/*
 * Adds the attached evaluation hardware to the session as a subsystem. DoInvoke takes the assigned
 * controller or finds one whose board IDs match EvalBoards. It creates a session if none exists
 * and reuses a subsystem that already holds that controller. Otherwise it builds a new subsystem,
 * acquires the controller and any unambiguous secondary controllers, and notifies the components.
 * Setting Controller refreshes EvalBoards, and the work runs under SyncObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Extensions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.UI.Extensions;
using DortaTor.Csa.Hardware.UI.Transactions;
using DortaTor.Csa.Hardware.UI.Windows;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.UI.Transactions
{
    public sealed class AddAttachedHardwareTransaction
        : ControllerTransactionBase
        , ITransactionResult<EvalSubsystem>
    {
        /// <summary>
        /// Board component IDs of the controller's system, excluding the controller's own
        /// component; SearchForController matches controllers against this list.
        /// </summary>
        private string[] evalBoards;

        private EvalSubsystem result;

        public AddAttachedHardwareTransaction(IEvalSystemManager systemManager, ControllerManager controllerManager)
            : base(systemManager, controllerManager)
        {
        }

        /// <summary>
        /// The getter returns a copy, so callers cannot alter the stored array; the setter keeps
        /// the given array itself.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public string[] EvalBoards
        {
            get
            {
                lock (this.SyncObject)
                {
                    return (string[])this.evalBoards.Clone();
                }
            }

            set
            {
                lock (this.SyncObject)
                {
                    this.evalBoards = value;
                }
            }
        }

        /// <summary>
        /// Setting a controller also rewrites EvalBoards from its system info: components CTRL, A
        /// and B, with CTRL as the controller's component, give {A, B}.
        /// </summary>
        public override IController Controller
        {
            get
            {
                return base.Controller;
            }

            set
            {
                lock (this.SyncObject)
                {
                    base.Controller = value;

                    this.evalBoards = value
                        .SystemInfo.Components.Where(cmp =>
                            cmp.Info.ComponentId != value.ControllerComponentInfo.ComponentId)
                        .Select(cmp => cmp.Info.ComponentId)
                        .ToArray();
                }
            }
        }

        /// <summary>
        /// Read-once: each read resets the field, so a second read yields null until DoInvoke runs
        /// again.
        /// </summary>
        public EvalSubsystem Result
        {
            get
            {
                EvalSubsystem result = this.result;
                this.result = null;
                return result;
            }
        }

        protected override void DoInvoke()
        {
            lock (this.SyncObject)
            {
                // Ensure eval system is created.
                IController controller = this.Controller ?? this.SearchForController();

                // The steps below read and extend SystemManager.System, so a missing session is
                // created first through the standard create-session transaction.
                if (this.SystemManager.System == null)
                {
                    var transaction = TransactionManager.TransactionBroker.Create(
                        StandardTransactionId.CreateNewSession);

                    transaction.Command.Execute(null);
                }

                // Reuses a subsystem that holds a controller component with this hardware ID and
                // that the controller's comparer matches to its system info; in that case nothing
                // is acquired or notified.
                this.result = SystemManager.System.Children.FirstOrDefault(s =>
                    s.Components.OfType<IControllerComponent>().Any(c =>
                        c.Controller.HardwareId.EqualsOrdinal(controller.HardwareId, true))
                    && controller.SystemComparer.IsMatch(s, controller.SystemInfo));

                if (this.result != null)
                {
                    return;
                }

                this.result = this.SystemManager.System.CreateSubsystem(controller.SystemInfo);

                // Takes the acquirer of the first not-yet-attached controller component whose
                // component ID equals the controller's, ignoring case.
                IControllerAcquirer acquirer = this.result.Components.OfType<IControllerComponent>()
                    .Where(ccomp =>
                        ccomp.Controller.ControllerComponentInfo.ComponentId.EqualsIgnoreCase(controller.ControllerComponentInfo.ComponentId)
                        && ccomp.Controller.AttachmentState != ControllerAttachmentState.Attached)
                    .Select(c => c.Acquirer)
                    .FirstOrDefault();

                // Without a compatible acquirer that matches the eval system, the new subsystem is
                // still kept, returned and announced.
                if (acquirer != null && acquirer.CompatibleControllers.Contains(controller)
                    && acquirer.IsEvalSystemMatch(controller))
                {
                    acquirer.Acquire(controller);

                    // Secondary acquisition runs only after the primary controller is acquired,
                    // and it skips that controller by hardware ID.
                    this.AutoAcquireSecondaryControllers(controller);
                }

                // This runs for every newly created subsystem, whether or not acquisition
                // happened.
                this.result.Components.OfType<EvalComponentBase>().ForEach(
                    b => b.NotifyHardwareItemAdded(new global::DortaTor.Csa.EventArgs<EvalSubsystem>(this.result)));
            }
        }

        /// <summary>
        /// Drops candidates whose hardware ID is already in a session subsystem and asks the user
        /// to pick from the rest. Returns null when none remain or when the dialog is not confirmed
        /// (false or null).
        /// </summary>
        protected override IController SelectFromMultiple(IEnumerable<IController> toSelect)
        {
            var acquiredCtrls = this.SystemManager.System.Children.SelectMany(s => s.Components.OfType<IControllerComponent>())
                .Select(c => c.Controller.HardwareId);
            toSelect = toSelect.Where(ctrl => !acquiredCtrls.Contains(ctrl.HardwareId)).ToArray();

            if (toSelect.Any())
            {
                var window = new SelectControllerWindow(toSelect, null, false);
                if (window.ShowDialog() != true)
                {
                    return null;
                }

                return window.SelectedController;
            }

            return null;
        }

        /// <summary>
        /// Returns the first controller whose board IDs, minus its own controller component, equal
        /// EvalBoards as sorted lists compared ignoring case. For example, EvalBoards {b, A}
        /// matches components {CTRL, a, B}, but an extra or missing board fails. If nothing
        /// matches, it throws.
        /// </summary>
        private IController SearchForController()
        {
            // Construct an enumerable of all the components in the System Info in order
            // to search for the a matching hardware instance.
            var boardEnum = this.evalBoards
                .OrderBy(s => s, StringComparer.InvariantCultureIgnoreCase);

            foreach (IController ctrl in this.ControllerManager.ControllerList)
            {
                var components = ctrl
                    .SystemInfo.Components
                    .Where(c => c.Info.ComponentId != ctrl.ControllerComponentInfo.ComponentId)
                    .Select(c => c.Info.ComponentId)
                    .OrderBy(s => s, StringComparer.InvariantCultureIgnoreCase);

                if (!components.SequenceEqual(boardEnum, StringComparer.InvariantCultureIgnoreCase))
                {
                    continue;
                }

                return ctrl;
            }

            throw new InvalidOperationException("Could not locate controller " + this.ControllerId + ".\r\n\n"
                + "Please attach the controller and try again.");
        }

        /// <summary>
        /// For each detached controller component other than the acquired one, acquires the single
        /// fitting candidate. SingleOrDefault throws when several candidates fit, which is logged
        /// and skipped; when none fits, that component is skipped too.
        /// </summary>
        private void AutoAcquireSecondaryControllers(IController acquired)
        {
            this.result
                .Components.OfType<IControllerComponent>()
                .Where(comp => comp.Controller.AttachmentState == ControllerAttachmentState.Detached
                    && comp.Controller.HardwareId != acquired.HardwareId)
                .Select(comp => comp.Acquirer)
                .ForEach(acquirer =>
                {
                    IController ctrlToAcquire;
                    // For hardware IDs containing these substrings, the candidate must be
                    // non-virtual, not yet acquired, and matched to the acquired controller's
                    // system info by that controller's comparer.
                    if (acquired.HardwareId.Contains("456&7024", true)
                        || acquired.HardwareId.Contains("456&7025", true))
                    {
                        try
                        {
                            ctrlToAcquire = acquirer.CompatibleControllers.SingleOrDefault(ctrl =>
                                    ctrl.AttachmentCategory != ControllerAttachmentCategory.Virtual
                                    && !acquirer.IsControllerAcquired(ctrl)
                                    && acquired.SystemComparer.IsMatch(
                                        acquired.SystemInfo,
                                        ctrl.SystemInfo));
                        }
                        catch (InvalidOperationException)
                        {
                            System.Diagnostics.Trace.WriteLine(
                                "More than one compatible controller is connected! Acquisition has to be done manually.");
                            ctrlToAcquire = null;
                        }
                    }
                    else
                    {
                        // Several matches are logged and left for manual acquisition, as above.
                        try
                        {
                            // Other controllers take a not-yet-acquired candidate that the
                            // acquirer matches to its eval system.
                            ctrlToAcquire = acquirer.CompatibleControllers.SingleOrDefault(ctrl =>
                                    !acquirer.IsControllerAcquired(ctrl) && acquirer.IsEvalSystemMatch(ctrl));
                        }
                        catch (InvalidOperationException)
                        {
                            System.Diagnostics.Trace.WriteLine(
                                "More than one compatible controller is connected! Acquisition has to be done manually.");
                            ctrlToAcquire = null;
                        }
                    }

                    if (ctrlToAcquire != null)
                    {
                        acquirer.TryAcquire(ctrlToAcquire);
                    }
                });
        }
    }
}
