using DortaTor.Csa.Evaluation.Wizard.ViewModels;

namespace DortaTor.Csa.Evaluation.Wizard
{
    /// <summary>
    /// Wizard component extensibility. Allows configurable user-defined callbacks in certain Wizard functions
    /// </summary>
    public interface IWizardController
    {
        /// <summary>
        /// Callbacks that let a user-defined controller join in wizard setup, teardown, validation
        /// and execution.
        /// </summary>
        public void Initialize(WizardViewModel wizard);

        public void Dispose(WizardViewModel wizard);

        public void ParameterDataChanged(WizardStepParameterViewModel parameter);

        public bool ValidateStep(WizardStepViewModel step);

        /// <summary>
        /// Null return means no custom control for the step.
        /// </summary>
        public object? StepControl(WizardStepViewModel step);

        public bool ExecuteWizardAction(WizardViewModel wizard);
    }
}
