using DortaTor.Csa.Evaluation.Wizard.ViewModels;

namespace DortaTor.Csa.Evaluation.Wizard
{
    /// <summary>
    /// Implements <see cref="IWizardController"/>.
    /// </summary>
    public class DefaultWizardController : IWizardController
    {
        /// <inheritdoc />
        public void Initialize(WizardViewModel wizard)
        {
        }

        /// <inheritdoc />
        public void Dispose(WizardViewModel wizard)
        {
        }

        /// <inheritdoc />
        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
            // do nothing
        }

        /// <inheritdoc />
        public bool ValidateStep(WizardStepViewModel step)
        {
            // always valid, to check for issues, define your own implementation of IWizardController.
            return true;
        }

        /// <inheritdoc />
        public object StepControl(WizardStepViewModel step)
        {
            // by default, no additional control
            return null;
        }

        /// <inheritdoc />
        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            // by default simply executing the device action
            return true;
        }
    }
}
