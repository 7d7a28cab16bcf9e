/*
 * Links an analysis wizard's FFT preset and window choices to its steps and bin-count parameters.
 * Initialize has to run first. It gathers the parameters of every step, looks up four bin-count
 * parameters and the preset by id, and finds the single-tone and two-tone steps, starting with the
 * two-tone step disabled. Each parameter change enables one of the two steps depending on whether
 * the preset is "TwoTone". When the changed parameter is the window, choosing BH7 or BH4
 * overwrites the four bin counts with fixed values. Step validation and the wizard action return
 * true, and no custom step control is supplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Validation;

namespace ADC.Controllers
{
    public class AnalysisWizardController : IWizardController
    {
        #region Parameters        
        private DeviceParameterViewModel<int> fundamentalBins;
        private DeviceParameterViewModel<int> harmonicBins;
        private DeviceParameterViewModel<int> dcBins;
        private DeviceParameterViewModel<int> worstOtherBins;

        private DeviceParameterViewModel<string> preset;

        private WizardStepViewModel twoToneStep;
        private WizardStepViewModel singleToneStep;
        #endregion // Parameters     
        
        private IEnumerable<WizardStepParameterViewModel> parameters;

        /// <summary>
        /// Returns null when no parameter has the id, or when its view model is not a
        /// DeviceParameterViewModel of the requested type.
        /// </summary>
        private DeviceParameterViewModel<T> FindParam<T>(string id) where T : IEquatable<T>, IComparable<T>
        {
            var param = parameters.FirstOrDefault(p => p.UniqueId == id);

            return param?.ParameterViewModel as DeviceParameterViewModel<T>;
        }

        public void Initialize(WizardViewModel wizard)
        {
            // SelectMany is deferred, so each FindParam call below enumerates the parameters of
            // all steps again.
            parameters = wizard.Steps.SelectMany(s => s.Parameters);

            fundamentalBins = FindParam<int>("virtual-parameter-FFT-UseCustomBandCalculation-FundamentalBins");
            harmonicBins = FindParam<int>("virtual-parameter-FFT-UseCustomBandCalculation-HarmonicBins");
            dcBins = FindParam<int>("virtual-parameter-FFT-UseCustomBandCalculation-DcBins");
            worstOtherBins = FindParam<int>("virtual-parameter-FFT-UseCustomBandCalculation-WorstOtherBins");

            preset = FindParam<string>("virtual-parameter-FFT-Preset");

            twoToneStep = wizard.Steps.FirstOrDefault(s => s.Name == "Two Tone Analysis");
            // The two-tone step stays disabled until the first parameter change checks the preset.
            twoToneStep.IsEnabled = false;
            singleToneStep = wizard.Steps.FirstOrDefault(s => s.Name == "Single Tone Analysis");
        }

        public void Dispose(WizardViewModel wizard)
        {
        }
        
        public bool ValidateStep(WizardStepViewModel step)
        {
            return true;
        }

        public object StepControl(WizardStepViewModel step)
        {
            return null;
        }

        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            return true;
        }
        
        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {            
            // This check runs on every parameter change, not only on preset changes. With the
            // preset "TwoTone", the two-tone step is enabled and the single-tone step is disabled;
            // any other preset value reverses this.
            var isTwoTone = preset.ParameterValue == "TwoTone";

            twoToneStep.IsEnabled = isTwoTone;
            singleToneStep.IsEnabled = !isTwoTone;

            if (parameter.Id == "virtual-parameter-FFT-Window")
            {
                // The window value is compared as a string. Window values other than BH7 and BH4
                // leave the bin counts unchanged.
                if ((string) parameter.ParameterViewModel.GetParameterValue() == "BH7")
                {
                    fundamentalBins.ParameterValue = 15;
                    harmonicBins.ParameterValue = 15;
                    dcBins.ParameterValue = 10;
                    worstOtherBins.ParameterValue = 15;
                }

                if ((string) parameter.ParameterViewModel.GetParameterValue() == "BH4")
                {
                    fundamentalBins.ParameterValue = 10;
                    harmonicBins.ParameterValue = 3;
                    dcBins.ParameterValue = 6;
                    worstOtherBins.ParameterValue = 3;
                }
            }
        }
        
        private void RemoveMessage(ValidationMessage msg)
        {
        }
    }
}
