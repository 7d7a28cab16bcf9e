/*
 * Ties the FFT analysis wizard's step visibility and band-size fields to other parameter choices.
 * Initialize looks up the bin-count parameters, the preset parameter and the two analysis steps
 * once, and stores them in fields. ParameterDataChanged reads those fields, so Initialize must run
 * first. On each change, the preset decides which analysis step is enabled, and a window change
 * writes fixed bin counts. Validation, custom step UI and the final wizard action are left as
 * pass-throughs.
 */
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Validation;
using System.Linq;

namespace Chip.AD9680
{
    public class AnalysisWizardController : IWizardController
    {
        /// <summary>
        /// Each field is found by UniqueId across the parameters of every step, and is null when
        /// the id is missing or the view model has another generic type.
        /// </summary>
        private DeviceParameterViewModel<int> fundamentalBins, harmonicBins, dcBins, worstOtherBins;
        private DeviceParameterViewModel<string> preset;
        private WizardStepViewModel twoToneStep, singleToneStep;
        public void Initialize(WizardViewModel wizard)
        {
            fundamentalBins = wizard.Steps.SelectMany(s => s.Parameters).FirstOrDefault(p => p.UniqueId == "virtual-parameter-FFT-UseCustomBandCalculation-FundamentalBins")?.ParameterViewModel as DeviceParameterViewModel<int>;
            harmonicBins = wizard.Steps.SelectMany(s => s.Parameters).FirstOrDefault(p => p.UniqueId == "virtual-parameter-FFT-UseCustomBandCalculation-HarmonicBins")?.ParameterViewModel as DeviceParameterViewModel<int>;
            dcBins = wizard.Steps.SelectMany(s => s.Parameters).FirstOrDefault(p => p.UniqueId == "virtual-parameter-FFT-UseCustomBandCalculation-DcBins")?.ParameterViewModel as DeviceParameterViewModel<int>;
            worstOtherBins = wizard.Steps.SelectMany(s => s.Parameters).FirstOrDefault(p => p.UniqueId == "virtual-parameter-FFT-UseCustomBandCalculation-WorstOtherBins")?.ParameterViewModel as DeviceParameterViewModel<int>;
            preset = wizard.Steps.SelectMany(s => s.Parameters).FirstOrDefault(p => p.UniqueId == "virtual-parameter-FFT-Preset")?.ParameterViewModel as DeviceParameterViewModel<string>;
            twoToneStep = wizard.Steps.FirstOrDefault(s => s.Name == "Two Tone Analysis");
            // The two-tone step starts disabled; ParameterDataChanged re-enables it once the
            // preset reads "TwoTone".
            twoToneStep.IsEnabled = false;
            singleToneStep = wizard.Steps.FirstOrDefault(s => s.Name == "Single Tone Analysis");
        }
        public void Dispose(WizardViewModel wizard) { }

        public bool ValidateStep(WizardStepViewModel step)
        {
            // Always validate the step
            return true;
        }

        public object StepControl(WizardStepViewModel step)
        {
            // Don't override the default UI rendering for wizard pages
            return null;
        }

        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            return true;
        }
        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
            // The preset is checked again on every parameter change, not only preset changes. For
            // example, "TwoTone" enables the two-tone step and disables the single-tone step, and
            // any other value does the reverse.
            bool isTwoTone = preset.ParameterValue == "TwoTone";
            twoToneStep.IsEnabled = isTwoTone;
            singleToneStep.IsEnabled = !isTwoTone;

            // Only the window parameter rewrites the bin counts; the user can still edit them by
            // hand afterward.
            if (parameter.Id == "virtual-parameter-FFT-Window")
            {
                // BH7 sets 15 bins for the fundamental, harmonics and worst other spur, and 10 for
                // DC.
                if ((string)parameter.ParameterViewModel.GetParameterValue() == "BH7")
                {
                    fundamentalBins.ParameterValue = 15;
                    harmonicBins.ParameterValue = 15;
                    dcBins.ParameterValue = 10;
                    worstOtherBins.ParameterValue = 15;
                }
                // BH4 uses narrower bands: 10 fundamental, 3 harmonic, 6 DC and 3 worst-other. Any
                // other window value leaves the current counts unchanged.
                if ((string)parameter.ParameterViewModel.GetParameterValue() == "BH4")
                {
                    fundamentalBins.ParameterValue = 10;
                    harmonicBins.ParameterValue = 3;
                    dcBins.ParameterValue = 6;
                    worstOtherBins.ParameterValue = 3;
                }
            }
        }
        private void RemoveMessage(ValidationMessage msg) { }
    }
}
