using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Wizard
{
    /// <summary>
    /// Wizard implementations that have one or more WizardViewModels. Designed primarily for MultiWizards
    /// </summary>
    public interface IWizardView
    {
        /// <summary>
        /// One view may hold several wizard view models, as in a multi-wizard.
        /// </summary>
        IEnumerable<WizardViewModel> WizardViewModels { get; }
    }
}
