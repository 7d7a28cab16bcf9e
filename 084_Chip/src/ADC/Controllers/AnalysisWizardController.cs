using System.Linq;

using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Validation;
using Chip.AD9694;

namespace ADC.Controllers
{
    /// <summary>
    /// Controller for the Wizard Generator.
    /// </summary>
    public class AnalysisWizardController : IWizardController
    {
        #region Properties

        private DeviceParameterViewModel<int> fundamentalBins;
        private DeviceParameterViewModel<int> harmonicBins;
        private DeviceParameterViewModel<int> dcBins;
        private DeviceParameterViewModel<int> worstOtherBins;
        private DeviceParameterViewModel<string> preset;
        private WizardStepViewModel twoToneStep;
        private WizardStepViewModel singleToneStep;

        public AD9694CaptureChip Chip { get; private set; }

        #endregion

        #region IWizardController Implementation

        /// <summary>
        /// Looks up the bin-count and preset parameters by their fixed ids across every step.
        /// FirstOrDefault returns null for a missing id, so the following .ParameterViewModel would
        /// throw, and every id must exist in the wizard definition.
        /// </summary>
        public void Initialize(WizardViewModel wizard)
        {
            //Get the parameters we control from the wizard
            fundamentalBins = wizard.Steps.SelectMany(s => s.Parameters).FirstOrDefault(p => p.UniqueId == "virtual-parameter-FFT-UseCustomBandCalculation-FundamentalBins").ParameterViewModel as DeviceParameterViewModel<int>;
            harmonicBins = wizard.Steps.SelectMany(s => s.Parameters).FirstOrDefault(p => p.UniqueId == "virtual-parameter-FFT-UseCustomBandCalculation-HarmonicBins").ParameterViewModel as DeviceParameterViewModel<int>;
            dcBins = wizard.Steps.SelectMany(s => s.Parameters).FirstOrDefault(p => p.UniqueId == "virtual-parameter-FFT-UseCustomBandCalculation-DcBins").ParameterViewModel as DeviceParameterViewModel<int>;
            worstOtherBins = wizard.Steps.SelectMany(s => s.Parameters).FirstOrDefault(p => p.UniqueId == "virtual-parameter-FFT-UseCustomBandCalculation-WorstOtherBins").ParameterViewModel as DeviceParameterViewModel<int>;
            preset = wizard.Steps.SelectMany(s => s.Parameters).FirstOrDefault(p => p.UniqueId == "virtual-parameter-FFT-Preset").ParameterViewModel as DeviceParameterViewModel<string>;
            // The step names must match exactly; a missing step leaves the field null and the next
            // line throws.
            twoToneStep = wizard.Steps.FirstOrDefault(s => s.Name == "Two Tone Analysis");
            // The two-tone step starts disabled, matching the state that ParameterDataChanged sets
            // for any preset other than "TwoTone".
            twoToneStep.IsEnabled = false;
            singleToneStep = wizard.Steps.FirstOrDefault(s => s.Name == "Single Tone Analysis");
        }

        public void Dispose(WizardViewModel wizard)
        {
        }

        /// <summary>
        /// Validate Wizard Step.
        /// </summary>
        /// <param name="step">Wizard Step View Model.</param>
        /// <returns>False if the step is not complete.</returns>
        public bool ValidateStep(WizardStepViewModel step)
        {
            return true;
        }

        /// <summary>
        /// Handle any logic for showing a special control for the wizard page.
        /// </summary>
        /// <param name="step">Wizard Step View Model.</param>
        /// <returns>Contextual UserControl for the selected wizard step.</returns>
        public object StepControl(WizardStepViewModel step)
        {
            return null;
        }

        /// <summary>
        /// Handle any logic for the final wizard step
        /// </summary>
        /// <param name="wizard">the wizard.</param>
        /// <returns>True to close wizard, false to keep it open.</returns>
        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            return true;
        }

        /// <summary>
        /// Runs on every parameter change, so the step enablement is recomputed from the preset
        /// each time, not only when the preset itself changes.
        /// </summary>
        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
            // Exactly one of the two analysis steps is enabled: two-tone only for the "TwoTone"
            // preset, single-tone for every other value.
            bool state = preset.ParameterValue == "TwoTone";
            twoToneStep.IsEnabled = state;
            singleToneStep.IsEnabled = !state;

            // Choosing a window overwrites the four custom bin counts with that window's values.
            // Any window other than "BH7" or "BH4" leaves the current counts unchanged.
            if (parameter.Id == "virtual-parameter-FFT-Window") {
                // The value is cast through object to string, so a non-string value throws here
                // instead of failing the comparison.
                if ((string)parameter.ParameterViewModel.GetParameterValue() == "BH7") {
                    // BH7 uses wider bands: 15 bins for the fundamental, harmonics and worst other
                    // spur, and 10 for DC.
                    fundamentalBins.ParameterValue = 15;
                    harmonicBins.ParameterValue = 15;
                    dcBins.ParameterValue = 10;
                    worstOtherBins.ParameterValue = 15;
                }

                if ((string)parameter.ParameterViewModel.GetParameterValue() == "BH4") {
                    // BH4 uses 10 fundamental bins, 3 harmonic bins, 6 DC bins and 3 worst-other
                    // bins.
                    fundamentalBins.ParameterValue = 10;
                    harmonicBins.ParameterValue = 3;
                    dcBins.ParameterValue = 6;
                    worstOtherBins.ParameterValue = 3;
                }
            }
        }

        #endregion

        /// <summary>
        /// Remove validation message.
        /// </summary>
        /// <param name="msg">Message to remove.</param>
        private void RemoveMessage(ValidationMessage msg)
        {
        }
    }
}
