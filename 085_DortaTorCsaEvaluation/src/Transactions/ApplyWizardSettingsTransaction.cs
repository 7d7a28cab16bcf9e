/*
 * Runs a scripted click on a wizard. It finds the button named by ButtonText, or the wizard's
 * submit button when ButtonText is empty, and clicks it. It then clicks a Modify button if the
 * wizard has one. The property, DoInvoke and InitializeClone all take the same SyncObject lock.
 */
namespace DortaTor.Csa.Evaluation.Transactions;

using DortaTor.Csa.Transactions;

[TransactionAttribute(IsScriptable = true, ScriptedName = "ApplyWizardSettings", UpdatesSoftware = true, UpdatesHardware = true, UpdatesDevice = true, HelpText = "Applies a wizard's parameter settings")]
[Obsolete("Use ExecuteWizardAction instead!")]
public class ApplyWizardSettingsTransaction : WizardTransactionBase
{
    #region Private fields

    private string buttonText;

    #endregion

    #region Public properties

    [TransactionProperties(IsScriptable = true, ScriptOrder = 1, HelpText = "The text of the wizard button used for processing.  If not specified, the default submit button for the wizard is used.")]
    public string ButtonText
    {
        get
        {
            lock (SyncObject)
            {
                return buttonText;
            }
        }
        set
        {
            lock (SyncObject)
            {
                buttonText = value;
            }
        }
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// ButtonText's getter takes SyncObject again inside this lock, which is allowed because a C#
    /// lock is reentrant for the thread that holds it.
    /// </summary>
    protected override void DoInvoke()
    {
        lock (SyncObject)
        {
            var wizardViewModel = GetWizardViewModel();
            // Example: with ButtonText null or empty and a submit button labelled Apply, the
            // search looks for Apply.
            var buttonName = string.IsNullOrEmpty(ButtonText) ? wizardViewModel.SubmitButton.Label : ButtonText;
            if (!TryGetButton(wizardViewModel, buttonName, out var button))
            {
                throw new InvalidOperationException($"Button \"{buttonName}\" was not found in Wizard \"{WizardId}\"");
            }
            button.Click();
            // A button labelled Modify is optional. The out variable is reused, so button now
            // holds this second match.
            if (TryGetButton(wizardViewModel, "Modify", out button))
            {
                button.Click();
            }
        }
    }

    #endregion

    #region Protected methods

    protected override void InitializeClone(Transaction clone)
    {
        base.InitializeClone(clone);
        clone.RunIfType<ApplyWizardSettingsTransaction>(t =>
        {
            // The base state is copied first, and the button text is copied only to a clone of
            // this type.
            t.ButtonText = ButtonText;
        });
    }

    private bool TryGetButton(Wizard.ViewModels.WizardViewModel vm, string label, out Wizard.ViewModels.WizardButtonViewModel button)
    {
        // Searches the primary buttons, then the modify button, then the secondary buttons, and
        // takes the first match, so the earlier list wins when labels repeat. A null view model or
        // primary list gives false.
        button = vm?.WizardPrimaryActionButtons?.Append(vm?.ModifyButton).Concat(vm?.WizardSecondaryActionButtons).FirstOrDefault(b => b.Label.EqualsIgnoreCase(label));
        return button != null;
    }

    #endregion
}
