namespace DortaTor.Csa.Evaluation.Transactions;

using System;
using System.Linq;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Transactions;

/// <summary>
/// A transaction that executes a wizard action.
/// </summary>
[Transaction(IsScriptable = true, ScriptedName = "ExecuteWizardAction", UpdatesSoftware = true, UpdatesHardware = true, UpdatesDevice = true, HelpText = "Execute a wizard action, typically a button click.")]
public class ExecuteWizardActionTransaction : WizardTransactionBase
{    
    private string? actionId;
    
    /// <summary>
    /// Gets or sets the text of the button that is to be used for processing.
    /// </summary>
    /// <remarks>
    /// If not specified then the default submit button for the wizard is used.
    /// </remarks>
    [TransactionProperties(IsScriptable = true, ScriptOrder = 1, HelpText = "The text of the wizard button used for processing.  If not specified, the default submit button for the wizard is used.", DefaultValue = "")]
    public string? ActionId
    {
        get
        {
            lock (this.SyncObject)
            {
                return this.actionId;
            }
        }
        set
        {
            lock (this.SyncObject)
            {
                this.actionId = value;
            }
        }
    }
    
    /// <summary>
    /// Gets or sets a value indicating whether the current view mode will be preserved.
    /// </summary>
    /// <remarks>
    /// By default processing a wizard action will result in the wizard being shown in the summary mode.
    /// Through the use of this property you may configure the transaction to preserve the current view mode and remain in it upon return.
    /// </remarks>
    [TransactionProperties(IsScriptable = true, ScriptOrder = 1, HelpText = "If true the current view mode of the wizard will be restored after processing the action.", DefaultValue = "false")]
    public bool PreserveDisplayMode { get; set; } = false;
    
    /// <inheritdoc />
    protected override void DoInvoke()
    {
        lock (this.SyncObject)
        {
            var wizardViewModel = this.GetWizardViewModel();

            var originalDisplayMode = wizardViewModel.DisplayMode;
            // An empty or null ActionId falls back to the wizard's submit button label.
            var label = string.IsNullOrEmpty(this.ActionId) ? wizardViewModel.SubmitButton.Label : this.ActionId;

            // Button lookup depends on the current mode, so an action only shown in another mode
            // is reported as unavailable.
            if (this.TryGetButton(wizardViewModel, label, out var wizardButtonViewModel) == false)
            {
                throw new InvalidOperationException($"Action \"{label}\" was not found or is not currently available in Wizard \"{this.WizardId}\"");
            }
                    
            // Clicking usually moves the wizard into summary mode, which is why the original mode
            // was captured beforehand.
            wizardButtonViewModel!.Click();
                    
            // Popups are left in whatever mode the click produced, as is a wizard whose mode did
            // not change.
            if (this.PreserveDisplayMode && !wizardViewModel.IsPopup && (originalDisplayMode != wizardViewModel.DisplayMode))
            {
                // Returning to Modify goes through the Modify button first so its click handling
                // runs before the mode is set directly; if that button is not found, only the mode
                // is set.
                if ((originalDisplayMode == WizardViewModel.DisplayModeEnum.Modify) && this.TryGetButton(wizardViewModel, "Modify", out wizardButtonViewModel))
                {
                    wizardButtonViewModel!.Click();
                }
                
                wizardViewModel.DisplayMode = originalDisplayMode;
            }
        }
    }

    /// <inheritdoc />
    protected override void InitializeClone(Transaction clone)
    {
        base.InitializeClone(clone);

        // Only clones that are ApplyWizardSettingsTransaction receive the action id, as
        // ButtonText; other clone types get only the base initialization.
        clone.RunIfType((ApplyWizardSettingsTransaction t) => t.ButtonText = this.ActionId);
    }
    
    private bool TryGetButton(WizardViewModel? vm, string label, out WizardButtonViewModel? button)
    {
        // Summary modes look only at the summary buttons; other modes search primary, then Modify,
        // then secondary buttons, and the first label match ignoring case wins.
        if (vm!.IsSummaryMode || vm.IsSummaryOnlyMode)
        {
            button = vm?.WizardSummaryActionButtons.FirstOrDefault(b => b.Label.EqualsIgnoreCase(label));
        }
        else
        {
            button = vm?.WizardPrimaryActionButtons?.Append(vm?.ModifyButton).Concat(vm?.WizardSecondaryActionButtons).FirstOrDefault(b => b.Label.EqualsIgnoreCase(label));
        }

        return button is not null;
    }
}
