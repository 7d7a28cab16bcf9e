/*
 * Lets a processor handle a click on one wizard button, returning a bool.
 */
using DortaTor.Csa.Evaluation.Wizard.ViewModels;

namespace DortaTor.Csa.Evaluation.Wizard
{
    public interface IWizardClickProcessor
    {
        bool ProcessButtonClick(WizardViewModel wizard, WizardButtonViewModel button);
    }
}
