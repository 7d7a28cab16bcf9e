namespace Board.ADA2200
{
    using System.Collections.Generic;
    using DortaTor.Csa;
    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Evaluation.Wizard;
    using DortaTor.Csa.Evaluation.Wizard.ViewModels;
    using System.Linq;

    /// <summary>
    /// Implements <see cref="IWizardController"/> for the ADA2200 Wizard
    /// </summary>
    public class ADA2200WizardController : IWizardController
    {
        /// <summary>
        /// Wizard parameters
        /// </summary>
        private List<WizardStepParameterViewModel> wizardParameters;

        /// <summary>
        /// Initialize the Wizard
        /// </summary>
        /// <param name="wizard">The Wizard we're being initialized for</param>
        public void Initialize(WizardViewModel wizard)
        {
            wizard.AssertNotNull("wizard");

            this.wizardParameters = wizard.Steps.SelectMany(s => s.Parameters).ToList();
            // Each handler runs once at start so field visibility matches the initial values.
            // First throws if either id is missing from the steps.
            this.ParameterDataChanged(this.wizardParameters.First(vm => vm.Id == "UpdateWriteBootEeprom"));
            this.ParameterDataChanged(this.wizardParameters.First(vm => vm.Id == "PredefinedFilterOption"));
        }

        /// <summary>
        /// Dispose the Wizard
        /// </summary>
        /// <param name="wizard">The Wizard we're being initialized for</param>
        public void Dispose(WizardViewModel wizard)
        {
        }

        /// <summary>
        /// Process a Wizards parameter data changing
        /// </summary>
        /// <param name="parameter">Wizard parameter that was changed</param>
        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
            switch (parameter.Id)
            {
                case "PredefinedFilterOption":
                    var filterFileViewModel = this.wizardParameters.First(vm => vm.Id == "FilterFilePath");
                    var predefinedFilterViewModel = this.wizardParameters.GetDeviceParameterViewModel<int>(parameter.Id);
                    // The file path is shown only when the predefined filter option equals
                    // int.MaxValue. Its enabled state always follows its visibility.
                    filterFileViewModel.IsHidden = predefinedFilterViewModel.ParameterValue != int.MaxValue;
                    filterFileViewModel.ParameterViewModel.ParameterIsEnabled = !filterFileViewModel.IsHidden;
                    break;
                case "UpdateWriteBootEeprom":
                    var eepromAddress = this.wizardParameters.First(vm => vm.Id == "BootEepromAddress");
                    var writeToEeprom = this.wizardParameters.GetDeviceParameterViewModel<int>(parameter.Id);
                    // The address is hidden for "Do Not Update" (0) but stays enabled, unlike the
                    // filter file path.
                    eepromAddress.IsHidden = writeToEeprom.ParameterValue == 0;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Validate a Wizards step
        /// </summary>
        /// <param name="step">Wizard step</param>
        /// <returns>true if the step is valid; false otherwise</returns>
        public bool ValidateStep(WizardStepViewModel step)
        {
            // Every step is accepted without checks.
            return true;
        }

        /// <summary>
        /// Retrieve a Wizard steps UI control
        /// </summary>
        /// <param name="step">Wizard step that we're requesting the control from</param>
        /// <returns>Control for the Wizard step</returns>
        public object StepControl(WizardStepViewModel step)
        {
            return null;
        }

        /// <summary>
        /// Process Wizard specific action
        /// </summary>
        /// <param name="wizard">Wizard to execute the action on</param>
        /// <returns>true if the action was successful; false otherwise</returns>
        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            // No wizard-specific action is performed.
            return false;
        }
    }
}
