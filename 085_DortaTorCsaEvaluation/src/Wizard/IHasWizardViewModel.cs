using DortaTor.Csa.Evaluation.Wizard.ViewModels;

namespace DortaTor.Csa.Evaluation.Wizard
{
    /// <summary>
    /// Wizard component extensibility. Allows providing a WizardViewModel when no Wizard xml is given
    /// </summary>
    public interface IHasWizardViewModel
    {
        /// <summary>
        /// Supplies the view model used when no wizard XML is given.
        /// </summary>
        public WizardViewModel WizardViewModel { get; }
    }
}
