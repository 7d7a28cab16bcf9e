/*
 * Drives a wizard whose buttons come from the wizard definition. The constructor wraps each
 * primary and secondary button in a view model, then hands the finished view model to the wizard's
 * controller. A click first goes to an optional processor, then commits any deferred parameter
 * edits, and finally runs the device transaction that the button names.
 */
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Events;
using DortaTor.Csa.Transactions;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Wizard.ViewModels
{
    public class CustomizableWizardViewModel : WizardViewModel
    {
        /// <summary>
        /// Typed reference to the same wizard passed to the base class, kept so its button
        /// definitions and controller are reachable without a cast.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Reviewed, potentially used for dependency injection.")]
        private readonly CustomizableWizard wizard;

        /// <summary>
        /// Constructor
        /// </summary>
        public CustomizableWizardViewModel(IDevice device, CustomizableWizard wizard, IMessageBoxService messageBoxService, IFileDialogService fileDialogService, EventMediator mediator)
            : this(device, wizard, messageBoxService, fileDialogService, mediator, false)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CustomizableWizardViewModel(IDevice device, CustomizableWizard wizard, IMessageBoxService messageBoxService, IFileDialogService fileDialogService, EventMediator mediator, bool isPopup)
            : base(device, wizard, messageBoxService, mediator, isPopup)
        {
            this.wizard = wizard;
            this.FileDialogService = fileDialogService;

            // A wizard with no button array yields an empty list rather than null, so both lists
            // can be enumerated without checks.
            this.WizardPrimaryActionButtons = this.wizard.PrimaryWizardButtons?.Select(button => new CustomWizardButtonViewModel(this, button)).ToList() ?? new List<CustomWizardButtonViewModel>();
            this.WizardSecondaryActionButtons = this.wizard.SecondaryWizardButtons?.Select(button => new CustomWizardButtonViewModel(this, button)).ToList() ?? new List<CustomWizardButtonViewModel>();

            // Runs last, so the controller receives the view model with its dialog service and
            // both button lists already set.
            this.wizard.Controller.Initialize(this);
        }

        /// <summary>
        /// Leaves the wizard, the dialog service and both button lists unassigned; only the base
        /// parameterless constructor runs.
        /// </summary>
        internal CustomizableWizardViewModel()
        {
        }

        public IFileDialogService FileDialogService { get; }

        protected override void DoProcessButtonClick(WizardButtonViewModel button)
        {
            // Let any processors interject
            if (this.ClickProcessor?.ProcessButtonClick(this, button) == true)
                return;

            // Save any parameter changes made since the last step
            bool applyDeferredParametersOverride = true;
            // Only custom buttons can skip the commit; any other button type commits first.
            if (button is CustomWizardButtonViewModel customButton)
                applyDeferredParametersOverride = customButton.ApplyDeferredParametersOverride;

            if (applyDeferredParametersOverride)
            {
                // A failed commit ends the click before any transaction is resolved or run.
                if (!this.CommitDeferredParameters())
                    return;
            }

            // Execute the custom action
            Transaction transaction = null;
            // Fails both when the device does not implement the resolver and when the name is not
            // found, so a button naming an undefined sequence throws here.
            if (!((this.Device as IContextTransactionResolver)?.TryResolve(button.ActionSequenceName, out transaction) ?? false))
            {
                throw new InvalidOperationException("Could not resolve the transaction " + button.ActionSequenceName + " for custom wizard!");
            }
            TransactionManager.ExecuteTransaction(transaction);
            // Called only after the transaction has executed, letting it raise any failure from
            // that run to the click's caller.
            transaction.TryThrow();
        }
    }
}
