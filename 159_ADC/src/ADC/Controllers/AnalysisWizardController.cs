/*
 * Finds four bin-count parameters, a preset parameter and two analysis steps once during
 * Initialize and keeps them in fields for ParameterDataChanged to use. On each parameter change it
 * enables either the two-tone or the single-tone step, depending on the preset. When the window
 * parameter changes, it writes fixed bin counts. The remaining interface members accept everything
 * and add no custom step control.
 */
using System;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Validation;

namespace ADC.Controllers
{
	public class AnalysisWizardController : IWizardController
	{
		private DeviceParameterViewModel<int> fundamentalBins;
		private DeviceParameterViewModel<int> harmonicBins;
		private DeviceParameterViewModel<int> dcBins;
		private DeviceParameterViewModel<int> worstOtherBins;

		private DeviceParameterViewModel<string> preset;
		private WizardStepViewModel twoToneStep;
		private WizardStepViewModel singleToneStep;

		public void Initialize(WizardViewModel wizard)
		{
			// Each lookup searches every parameter of every step for one UniqueId. It takes the
			// first match, and the `as` cast leaves the field null if the view model holds a
			// different value type.
			this.fundamentalBins =
				wizard.Steps
					.SelectMany(s => s.Parameters)
					.Where(p => p.UniqueId == "virtual-parameter-FFT-UseCustomBandCalculation-FundamentalBins")
					.FirstOrDefault().ParameterViewModel
				as DeviceParameterViewModel<int>;
			this.harmonicBins =
				wizard.Steps
					.SelectMany(s => s.Parameters)
					.Where(p => p.UniqueId == "virtual-parameter-FFT-UseCustomBandCalculation-HarmonicBins")
					.FirstOrDefault().ParameterViewModel
				as DeviceParameterViewModel<int>;
			this.dcBins =
				wizard.Steps
					.SelectMany(s => s.Parameters)
					.Where(p => p.UniqueId == "virtual-parameter-FFT-UseCustomBandCalculation-DcBins")
					.FirstOrDefault().ParameterViewModel
				as DeviceParameterViewModel<int>;
			this.worstOtherBins =
				wizard.Steps
					.SelectMany(s => s.Parameters)
					.Where(p => p.UniqueId == "virtual-parameter-FFT-UseCustomBandCalculation-WorstOtherBins")
					.FirstOrDefault().ParameterViewModel
				as DeviceParameterViewModel<int>;

			this.preset =
				wizard.Steps
				.SelectMany(s => s.Parameters)
				.Where(p => p.UniqueId == "virtual-parameter-FFT-Preset")
				.FirstOrDefault().ParameterViewModel
				as DeviceParameterViewModel<string>;
			this.twoToneStep =
				wizard.Steps
				.Where(s => s.Name == "Two Tone Analysis")
				.FirstOrDefault();

			// The two-tone step starts disabled. It is only re-enabled once ParameterDataChanged
			// sees the "TwoTone" preset.
			twoToneStep.IsEnabled = false;
			this.singleToneStep =
				wizard.Steps
				.Where(s => s.Name == "Single Tone Analysis")
				.FirstOrDefault();
		}

		public void Dispose(WizardViewModel wizard)
		{
		}

		/// <summary>
		/// Every step passes validation, and no custom control is supplied for any step.
		/// </summary>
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
			// Step enablement is recomputed on every parameter change, not only preset changes.
			// Afterwards exactly one of the two analysis steps is enabled.
			bool isTwoTone = preset.ParameterValue == "TwoTone";

			twoToneStep.IsEnabled = isTwoTone;
			singleToneStep.IsEnabled = !isTwoTone;

			// Only the window parameter, matched here by Id rather than UniqueId, triggers the
			// band-bin update.
			switch (parameter.Id)
			{
				case "virtual-parameter-FFT-Window":
					// Custom band calculation based on window type
					if ((string)parameter.ParameterViewModel.GetParameterValue() == "BH7")
					{
						fundamentalBins.ParameterValue = 15;
						harmonicBins.ParameterValue = 15;
						dcBins.ParameterValue = 10;
						worstOtherBins.ParameterValue = 15;
					}

					if ((string)parameter.ParameterViewModel.GetParameterValue() == "BH4")
					{
						fundamentalBins.ParameterValue = 10;
						harmonicBins.ParameterValue = 3;
						dcBins.ParameterValue = 6;
						worstOtherBins.ParameterValue = 3;
					}

					break;
			}
		}

		private void RemoveMessage(ValidationMessage msg)
		{
		}
	}
}
