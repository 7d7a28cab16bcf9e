using System.Linq;

using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;

namespace DortaTor.Csa.Evaluation.Chips.Data
{
    /// <summary>
    /// The wizard controller for the analysis step of a generic capture and analysis wizard
    /// </summary>
    /// <seealso cref="IWizardController" />
    public class AnalysisSettingsWizardController : IWizardController
    {
        /// <inheritdoc />
        public void Dispose(WizardViewModel wizard)
        {
        }

        /// <inheritdoc />
        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            // There is no action for this step, so the wizard may always proceed.
            return true;
        }

        /// <inheritdoc />
        public void Initialize(WizardViewModel wizard)
        {
            // We do not allow Deferred Read or Deferred Write for the parameters.
            wizard.Steps.SelectMany(s => s.Parameters).ToList().ForEach(p =>
            {
                // With deferred read and write off, each parameter's value is read and written
                // immediately rather than batched.
                p.ParameterViewModel.DeferredRead = false;
                p.ParameterViewModel.DeferredWrite = false;
            });
        }

        /// <inheritdoc />
        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
        }

        /// <inheritdoc />
        public object StepControl(WizardStepViewModel step)
        {
            return null;
        }

        /// <inheritdoc />
        public bool ValidateStep(WizardStepViewModel step)
        {
            // Every step is accepted without checks.
            return true;
        }
    }

}
