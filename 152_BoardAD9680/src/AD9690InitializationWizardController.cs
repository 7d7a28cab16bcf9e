/*
 * Keeps the wizard's clock, decimation, DDC and JESD transmit settings consistent with each other,
 * then writes them to the device when the wizard finishes. Initialize flattens every step's
 * parameters into one list and binds the fixed ones by Id, while the per-DDC ones are looked up by
 * Id on each use. Each parameter change recomputes the chip decimation and which DDC fields are
 * shown, then derives the sample rate, output rate, DDC bandwidths, converter count, lane rate and
 * reference clock. ExecuteWizardAction commits the deferred writes and then sets one chip register
 * from the resulting lane rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Boards;

namespace Board.AD9680
{
	public class AD9690InitializationWizardController : IWizardController
	{
		/// <summary>
		/// All parameters from every wizard step, in step order; every Id lookup goes through this
		/// list, so Initialize must run before any other member.
		/// </summary>
		private List<WizardStepParameterViewModel> wizardParameters;
		private DeviceParameterViewModel<decimal> clockInParameter;
		private DeviceParameterViewModel<int> clockDividerParameter;
		private DeviceParameterViewModel<decimal> fadcParameter;
		private DeviceParameterViewModel<int> chipDecimationParameter;
		private DeviceParameterViewModel<int> chipAppModeParameter;
		private IPagedDeviceParameter<int> adcChannelPowerModeParameter;
		private DeviceParameterViewModel<decimal> laneLineRateParameter;
		private DeviceParameterViewModel<decimal> refClockParameter;
		private DeviceParameterViewModel<decimal> foutParameter;
		private DeviceParameterViewModel<int> jtxQuickCfgMparameter;
		private DeviceParameterViewModel<int> jtxQuickCfgLparameter;
		private DeviceParameterViewModel<int> jtxQuickCfgFparameter;
		private DeviceParameterViewModel<int> jtxNprimeParameter;
		private DeviceParameterViewModel<int> chipIOnlyParameter;
		/// <summary>
		/// Set only while ParameterDataChanged is running CalculateValues, so a change that arrives
		/// during that pass does not start a nested one.
		/// </summary>
		private bool calculating;

		public void Initialize(WizardViewModel wizard)
		{
			// First throws if an Id is absent, and the as-casts give null on a type mismatch, so
			// each Id below must exist with that value type.
			wizardParameters = wizard.Steps
					.Select(s => s.Parameters)
					.SelectMany(p => p)
					.ToList();
			clockInParameter = wizardParameters
					.First(p => p.Id == "ClockInput")
					.ParameterViewModel as DeviceParameterViewModel<decimal>;
			clockDividerParameter = wizardParameters
					.First(p => p.Id == "clkdiv_ratio")
					.ParameterViewModel as DeviceParameterViewModel<int>;
			fadcParameter = wizardParameters
					.First(p => p.Id == "Fs")
					.ParameterViewModel as DeviceParameterViewModel<decimal>;
			chipDecimationParameter = wizardParameters
					.First(p => p.Id == "chip_dec_ratio")
					.ParameterViewModel as DeviceParameterViewModel<int>;
			chipAppModeParameter = wizardParameters
					.First(p => p.Id == "chip_app_mode")
					.ParameterViewModel as DeviceParameterViewModel<int>;
			foutParameter = wizardParameters
					.First(p => p.Id == "Fout")
					.ParameterViewModel as DeviceParameterViewModel<decimal>;
			jtxQuickCfgMparameter = wizardParameters
					.First(p => p.Id == "jtx_quick_cfg_M")
					.ParameterViewModel as DeviceParameterViewModel<int>;
			jtxQuickCfgLparameter = wizardParameters
					.First(p => p.Id == "jtx_quick_cfg_L")
					.ParameterViewModel as DeviceParameterViewModel<int>;
			jtxQuickCfgFparameter = wizardParameters
					.First(p => p.Id == "jtx_quick_cfg_F")
					.ParameterViewModel as DeviceParameterViewModel<int>;
			jtxNprimeParameter = wizardParameters
					.First(p => p.Id == "jtx_np_cfg")
					.ParameterViewModel as DeviceParameterViewModel<int>;
			laneLineRateParameter = wizardParameters
					.First(p => p.Id == "LaneLineRate")
					.ParameterViewModel as DeviceParameterViewModel<decimal>;
			refClockParameter = wizardParameters
					.First(p => p.Id == "RefClock")
					.ParameterViewModel as DeviceParameterViewModel<decimal>;
			chipIOnlyParameter = wizardParameters
					.First(p => p.Id == "chip_i_only")
					.ParameterViewModel as DeviceParameterViewModel<int>;

			// The power-mode parameter comes from the board's chip children rather than the wizard
			// steps, matched by UniqueId.
			BoardBase board = wizard.Device as BoardBase;
			adcChannelPowerModeParameter = board.Children
				.OfType<ChipBase>().SelectMany(c => c.Parameters)
				.FirstOrDefault(p => p.UniqueId == "chan_pwr_mode") as IPagedDeviceParameter<int>;

			// Chip decimation and DDC visibility are set first because CalculateValues reads both
			// the decimation exponent and which c2r fields are hidden.
			ParameterDataChanged(null);
			CalculateValues();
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
			// The fixed parameters are committed in this order, followed by the four writable
			// fields of DDC 0 and 1; the bandwidth fields are derived values and are not
			// committed.
			List<DeviceParameterViewModel> pendingParameters = new List<DeviceParameterViewModel>()
			{
				clockInParameter,
				clockDividerParameter,
				fadcParameter,
				chipDecimationParameter,
				chipAppModeParameter,
				foutParameter,
				jtxQuickCfgMparameter,
				jtxQuickCfgLparameter,
				jtxQuickCfgFparameter,
				jtxNprimeParameter,
				laneLineRateParameter,
				refClockParameter,
				chipIOnlyParameter
			};

			for (int i = 0; i < 2; i++)
			{
				pendingParameters.Add(wizardParameters.First(x => x.Id == string.Format("ddc_{0}_i_sel", i)).ParameterViewModel);
				pendingParameters.Add(wizardParameters.First(x => x.Id == string.Format("ddc_{0}_q_sel", i)).ParameterViewModel);
				pendingParameters.Add(wizardParameters.First(x => x.Id == string.Format("ddc_{0}_c2r_en", i)).ParameterViewModel);
				pendingParameters.Add(wizardParameters.First(x => x.Id == string.Format("ddc_{0}_dec_sel", i)).ParameterViewModel);
			}

			pendingParameters.ToList().ForEach(p => p.CommitDeferredWrite());

			BoardBase board = wizard.Device as BoardBase;

			var sdrCtlPageParameter = board?.Children
				.OfType<ChipBase>().SelectMany(c => c.Parameters)
				.FirstOrDefault(p => p.UniqueId == "jtx_low_encode") as IDeviceParameter<int>;
			if (sdrCtlPageParameter != null)
			{
				// A lane rate at or above 6.25 Gbps writes 0 and anything lower writes 1, for
				// example 2.5e9 gives 1; this runs after the commits so it uses the final lane
				// rate.
				sdrCtlPageParameter.Data = (laneLineRateParameter.ParameterValue >= (decimal)6.25e9) ? 0 : 1;
			}
			return true;
		}

		public void ParameterDataChanged(WizardStepParameterViewModel parameter)
		{
			// The chip decimation becomes the smallest exponent among active DDCs, for example DDC
			// 0 with dec_sel 0 and c2r off gives 2 and DDC 1 with dec_sel 3 and c2r on gives 0, so
			// the chip gets 0.
			int numDdcs = NumberOfDdcs();
			if (numDdcs == 0)
			{
				chipDecimationParameter.ParameterValue = 0;
			}
			else
			{
				int minDecimationExponent = Int32.MaxValue;
				for (int i = 0; i < Math.Min(numDdcs, 2); i++)
				{
					minDecimationExponent = Math.Min(minDecimationExponent, DdcDecimationExponent(i));
				}
				chipDecimationParameter.ParameterValue = minDecimationExponent;
			}

			// Fields for a DDC whose index is not below the active count are hidden, so one active
			// DDC hides every DDC 1 field, including its bandwidth.
			for (int i = 0; i < 2; i++)
			{
				wizardParameters.First(x => x.Id == string.Format("ddc_{0}_i_sel", i)).IsHidden = i >= numDdcs;
				wizardParameters.First(x => x.Id == string.Format("ddc_{0}_q_sel", i)).IsHidden = i >= numDdcs;
				wizardParameters.First(x => x.Id == string.Format("ddc_{0}_c2r_en", i)).IsHidden = i >= numDdcs;
				wizardParameters.First(x => x.Id == string.Format("ddc_{0}_dec_sel", i)).IsHidden = i >= numDdcs;
				wizardParameters.First(x => x.Id == string.Format("ddc_{0}_bandwidth", i)).IsHidden = i >= numDdcs;
			}
			if (!calculating)
			{
				calculating = true;
				CalculateValues();
				calculating = false;
			}
		}

		private void CalculateValues()
		{
			int outputsPerCycle = 0;
			int numDdcs = NumberOfDdcs();

			// Divider code 0 maps to 1, 1 to 2, 3 to 4, and any other code, including 2, to 8; for
			// example 1 GHz in with code 1 gives Fs of 500 MHz.
			int divideFactor = clockDividerParameter.ParameterValue == 0 ? 1 :
				clockDividerParameter.ParameterValue == 1 ? 2 :
				clockDividerParameter.ParameterValue == 3 ? 4 : 8;

			fadcParameter.ParameterValue = clockInParameter.ParameterValue / divideFactor;

			// Fout must follow Fs, because both it and the bandwidths divide the freshly set
			// sample rate; exponent 2 turns 500 MHz into 125 MHz.
			decimal decimationFactor = (decimal)Math.Pow(2, chipDecimationParameter.ParameterValue);
			foutParameter.ParameterValue = fadcParameter.ParameterValue / decimationFactor;

			string[] c2EnableIds = "ddc_0_c2r_en,ddc_1_c2r_en,ddc_2_c2r_en,ddc_3_c2r_en".Split(',');

			// Visible c2r fields are matched by the underlying parameter's UniqueId, and all_c2r
			// is true only when at least one is visible and every one is 1.
			DeviceParameterViewModel<int>[] parameters =
				wizardParameters.Where(p => !p.IsHidden && c2EnableIds.Contains(p.ParameterViewModel.Parameter.UniqueId))
				.Select(p => p.ParameterViewModel as DeviceParameterViewModel<int>).ToArray();
			bool all_c2r = parameters.Any() && parameters.All(p => p.ParameterValue == 1);
			if (numDdcs > 0)
			{
				chipIOnlyParameter.ParameterValue = (all_c2r && numDdcs > 0) ? 1 : 0;
			}

			for (int i = 0; i < Math.Min(numDdcs, 2); i++)
			{
				DeviceParameterViewModel<decimal> bandwidth =
					wizardParameters.First(x => x.Id == string.Format("ddc_{0}_bandwidth", i)).ParameterViewModel as DeviceParameterViewModel<decimal>;
				DeviceParameterViewModel<int> c2r =
					wizardParameters.First(x => x.Id == string.Format("ddc_{0}_c2r_en", i)).ParameterViewModel as DeviceParameterViewModel<int>;
				if (bandwidth != null && c2r != null)
				{
					// The bandwidth is the DDC's output rate times 0.77 for complex output or
					// 0.385 with c2r on; 500 MHz with exponent 2 and c2r off gives 96.25 MHz.
					bandwidth.ParameterValue = fadcParameter.ParameterValue
						/ (decimal)Math.Pow(2, DdcDecimationExponent(i))
						* (c2r.ParameterValue == 0 ? (decimal)0.77 : (decimal)0.385);
				}
			}

			if (numDdcs == 0)
			{
				outputsPerCycle = 1;
			}
			else
			{
				for (int i = 0; i < Math.Min(numDdcs, 2); i++)
				{
					int c2r = (wizardParameters.First(x => x.Id == string.Format("ddc_{0}_c2r_en", i)).ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue;
					int I = (wizardParameters.First(x => x.Id == string.Format("ddc_{0}_i_sel", i)).ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue;
					int Q = (wizardParameters.First(x => x.Id == string.Format("ddc_{0}_q_sel", i)).ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue;

					if (I == 0 || Q == 0 || I == 1 || Q == 1)
					{
						outputsPerCycle += c2r == 1 ? 1 : 2;
					}
				}
			}

			// The M code is 0 for up to one output, 1 for two, 2 for three or four and 3 above
			// that; two complex DDCs give four outputs and code 2.
			jtxQuickCfgMparameter.ParameterValue = outputsPerCycle <= 1 ? 0 : outputsPerCycle <= 2 ? 1 : outputsPerCycle <= 4 ? 2 : 3;

			// With no DDCs outputsPerCycle is 1 here, so I-only is set to 1 in that case.
			if (numDdcs == 0)
			{
				chipIOnlyParameter.ParameterValue = (numDdcs == 0 && outputsPerCycle == 1) ? 1 : 0;
			}

			// The lane rate is outputs times 8 (N' code 7) or 16, times 1.25, times Fout, divided
			// by 2 to the L code; 4 outputs, 16, 125 MHz and L code 2 give 2.5 Gbps, and the
			// reference clock becomes 125 MHz.
			decimal scale = (decimal)Math.Pow(2, jtxQuickCfgLparameter.ParameterValue);
			int npFactor = ((decimal)jtxNprimeParameter.ParameterValue == 7) ? 8 : 16;
			laneLineRateParameter.ParameterValue = outputsPerCycle * npFactor * 1.25m * foutParameter.ParameterValue / scale;
			refClockParameter.ParameterValue = laneLineRateParameter.ParameterValue / 20;
		}

		private int NumberOfDdcs()
		{
			// App mode 3 gives four DDCs and unknown modes give none; the show/hide and commit
			// loops here only cover DDC 0 and 1, and the other loops are limited to them.
			return chipAppModeParameter.ParameterValue == 0 ? 0 :
				chipAppModeParameter.ParameterValue == 1 ? 1 :
				chipAppModeParameter.ParameterValue == 2 ? 2 :
				chipAppModeParameter.ParameterValue == 3 ? 4 : 0;
		}

		/// <summary>
		/// Decimation select 3 counts as exponent 0 and any other value counts as value plus 1,
		/// with one more step when c2r is off; select 1 with c2r off gives 3.
		/// </summary>
		private int DdcDecimationExponent(int Ddc)
		{
			DeviceParameterViewModel<int> ddcDecParameter =
				wizardParameters.First(x => x.Id == string.Format("ddc_{0}_dec_sel", Ddc)).ParameterViewModel as DeviceParameterViewModel<int>;
			DeviceParameterViewModel<int> ddcC2rParameter =
				wizardParameters.First(x => x.Id == string.Format("ddc_{0}_c2r_en", Ddc)).ParameterViewModel as DeviceParameterViewModel<int>;
			return (ddcDecParameter.ParameterValue == 3 ? 0 : ddcDecParameter.ParameterValue + 1)
				+ (ddcC2rParameter.ParameterValue == 0 ? 1 : 0);
		}
	}
}
