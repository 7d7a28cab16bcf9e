namespace DortaTor.Csa.Evaluation.Transactions;

using System;
using System.Linq;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Transactions;

/// <summary>
/// Base of the scripted wizard transactions: names the wizard of the context device that they act on.
/// </summary>
[TransactionAttribute(IsScriptable = false)]
public abstract class WizardTransactionBase : DeviceAwareTransactionBase
{
    private string wizardId;

    /// <summary>
    /// Gets or sets the id of the wizard.
    /// </summary>
    [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The id of the wizard")]
    public string WizardId
    {
        get
        {
            lock (SyncObject) return wizardId;
        }
        set
        {
            lock (SyncObject) wizardId = value;
        }
    }

    /// <summary>
    /// Gets the view model of the wizard <see cref="WizardId"/> of the context device.
    /// </summary>
    protected WizardViewModel GetWizardViewModel()
    {
        var device = GetDeviceContext() ?? throw new InvalidOperationException("Context must be set to a valid device in order to use a wizard");
        var wizard = device.Wizards?.FirstOrDefault(w => w.Id.EqualsOrdinal(WizardId, true))
                     ?? throw new InvalidOperationException($"Wizard \"{WizardId}\" was not found");
        return wizard.GetWizardViewModel();
    }

    protected override void InitializeClone(Transaction clone)
    {
        base.InitializeClone(clone);
        clone.RunIfType<WizardTransactionBase>(t => t.wizardId = WizardId);
    }
}
