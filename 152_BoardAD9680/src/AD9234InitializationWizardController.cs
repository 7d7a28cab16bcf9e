/*
 * Keeps the clock, decimation, DDC and JESD parameters of a wizard in step with one another, then
 * commits them to the device when the wizard action runs. Initialize caches the parameter view
 * models by wizard Id, so it must run before any other method here. Each edit goes to
 * ParameterDataChanged. It derives the chip decimation exponent and DDC control visibility from
 * the app mode, then runs CalculateValues. CalculateValues derives the sample rate, output rate,
 * DDC bandwidths, lane count M, lane line rate and reference clock, in that order.
 * ExecuteWizardAction commits the deferred writes and sets an encoding flag from the computed lane
 * rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Hardware;

namespace Board.AD9680
{
    public class AD9234InitializationWizardController : IWizardController
    {
        /// <summary>
        /// Every parameter of every wizard step in one flat list. Lookups use First, which throws
        /// when no parameter has the requested Id.
        /// </summary>
        List<WizardStepParameterViewModel> wizardParameters;
        /// <summary>
        /// Typed view models cached by Initialize. The as casts give null when a parameter's value
        /// type differs, and later code uses them without a null check.
        /// </summary>
        DeviceParameterViewModel<decimal> clockInParameter;
        DeviceParameterViewModel<int> clockDividerParameter;
        DeviceParameterViewModel<decimal> fadcParameter;
        DeviceParameterViewModel<int> chipDecimationParameter;
        DeviceParameterViewModel<int> chipAppModeParameter;
        /// <summary>
        /// Read per channel with page 0 and page 1 in CalculateValues. It is found among the chips'
        /// own parameters rather than in the wizard steps.
        /// </summary>
        IPagedDeviceParameter<int> adcChannelPowerModeParameter;
        DeviceParameterViewModel<decimal> laneLineRateParameter;
        DeviceParameterViewModel<decimal> refClockParameter;
        DeviceParameterViewModel<decimal> foutParameter;
        DeviceParameterViewModel<int> jtxQuickCfgMparameter;
        DeviceParameterViewModel<int> jtxQuickCfgMFullBWparameter;
        DeviceParameterViewModel<int> jtxQuickCfgLparameter;
        DeviceParameterViewModel<int> jtxQuickCfgFparameter;
        DeviceParameterViewModel<int> jtxNprimeParameter;
        DeviceParameterViewModel<int> chipIOnlyParameter;
        DeviceParameterViewModel<int> ChannelSwapParameter;
        /// <summary>
        /// Set while ParameterDataChanged runs CalculateValues, so that a call arriving during that
        /// run does not start a second, nested calculation.
        /// </summary>
        bool calculating;

        /// <summary>
        /// Initialize the wizard.
        /// </summary>
        /// <param name="wizard">The wizard view model reference.</param>
        public void Initialize(WizardViewModel wizard)
        {
            // Flattening the steps lets each later lookup search by Id alone, whichever step holds
            // the parameter.
            wizardParameters = wizard.Steps.SelectMany(s => s.Parameters).ToList();
            this.clockInParameter = wizardParameters.First(p => p.Id == "ClockInput").ParameterViewModel as DeviceParameterViewModel<decimal>;
            this.clockDividerParameter = wizardParameters.First(p => p.Id == "clkdiv_ratio").ParameterViewModel as DeviceParameterViewModel<int>;
            this.fadcParameter = wizardParameters.First(p => p.Id == "Fs").ParameterViewModel as DeviceParameterViewModel<decimal>;
            this.chipDecimationParameter = wizardParameters.First(p => p.Id == "chip_dec_ratio").ParameterViewModel as DeviceParameterViewModel<int>;
            this.chipAppModeParameter = wizardParameters.First(p => p.Id == "chip_app_mode").ParameterViewModel as DeviceParameterViewModel<int>;
            this.ChannelSwapParameter = wizardParameters.First(p => p.Id == "dformat_chan_swap").ParameterViewModel as DeviceParameterViewModel<int>;
            this.foutParameter = wizardParameters.First(p => p.Id == "Fout").ParameterViewModel as DeviceParameterViewModel<decimal>;
            this.jtxQuickCfgMparameter = wizardParameters.First(p => p.Id == "jtx_quick_cfg_M").ParameterViewModel as DeviceParameterViewModel<int>;
            this.jtxQuickCfgMFullBWparameter = wizardParameters.First(p => p.Id == "jtx_quick_cfg_M_FullBW").ParameterViewModel as DeviceParameterViewModel<int>;
            this.jtxQuickCfgLparameter = wizardParameters.First(p => p.Id == "jtx_quick_cfg_L").ParameterViewModel as DeviceParameterViewModel<int>;
            this.jtxQuickCfgFparameter = wizardParameters.First(p => p.Id == "jtx_quick_cfg_F").ParameterViewModel as DeviceParameterViewModel<int>;
            this.jtxNprimeParameter = wizardParameters.First(p => p.Id == "jtx_np_cfg").ParameterViewModel as DeviceParameterViewModel<int>;
            this.laneLineRateParameter = wizardParameters.First(p => p.Id == "LaneLineRate").ParameterViewModel as DeviceParameterViewModel<decimal>;
            this.refClockParameter = wizardParameters.First(p => p.Id == "RefClock").ParameterViewModel as DeviceParameterViewModel<decimal>;
            this.chipIOnlyParameter = wizardParameters.First(p => p.Id == "chip_i_only").ParameterViewModel as DeviceParameterViewModel<int>;

            // FirstOrDefault yields null when no child chip has this parameter, and the cast also
            // yields null if the device is not a BoardBase.
            this.adcChannelPowerModeParameter = (wizard.Device as BoardBase).Children.OfType<ChipBase>().SelectMany(c => c.Parameters).FirstOrDefault(p => p.UniqueId == "chan_pwr_mode") as IPagedDeviceParameter<int>;

            // Update visibility of overwritable parameters
            this.ParameterDataChanged(null);

            // Calculate any read-only parameters
            this.CalculateValues();
        }

        /// <summary>
        /// Dispose of the wizard.
        /// </summary>
        /// <param name="wizard">The wizard.</param>
        public void Dispose(WizardViewModel wizard)
        {
        }

        /// <summary>
        /// Validate the wizard step contents.  This is executed after the step parameters have been validated.
        /// </summary>
        /// <param name="step">The step to be validated.</param>
        /// <returns>True if the step validation succeeds.  False otherwise.</returns>
        public bool ValidateStep(WizardStepViewModel step)
        {
            // By default always true.
            return true;
        }

        /// <summary>
        /// Returns the step user control to be displayed in this wizard step
        /// </summary>
        /// <param name="step">The step to be displayed.</param>
        /// <returns>The user control to be displayed.</returns>
        public object StepControl(WizardStepViewModel step)
        {
            // Returning null for the default DynamicParameterControl
            return null;
        }

        /// <summary>
        /// Executes the wizard action which performs the device initialization.
        /// </summary>
        /// <param name="wizard">The wizard.</param>
        /// <returns>True on success.  False on failure.</returns>
        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            // These are the user-set and derived parameters that hold deferred values;
            // ExecuteWizardAction commits them all together.
            var pvms = new List<DeviceParameterViewModel>()
            {
                this.clockInParameter,
                this.clockDividerParameter,
                this.fadcParameter,
                this.chipDecimationParameter,
                this.chipAppModeParameter,
                this.foutParameter,
                this.jtxQuickCfgMparameter,
                this.jtxQuickCfgMFullBWparameter,
                this.jtxQuickCfgLparameter,
                this.jtxQuickCfgFparameter,
                this.jtxNprimeParameter,
                this.laneLineRateParameter,
                this.refClockParameter,
                this.chipIOnlyParameter,
                this.ChannelSwapParameter,
            };

            // Only DDCs 0 and 1 have wizard parameters. Their bandwidth values are shown but not
            // committed.
            for (int module = 0; module <= 1; module++)
            {
                pvms.Add(wizardParameters.First(x => x.Id == $"ddc_{module}_i_sel").ParameterViewModel);
                pvms.Add(wizardParameters.First(x => x.Id == $"ddc_{module}_q_sel").ParameterViewModel);
                pvms.Add(wizardParameters.First(x => x.Id == $"ddc_{module}_c2r_en").ParameterViewModel);
                pvms.Add(wizardParameters.First(x => x.Id == $"ddc_{module}_dec_sel").ParameterViewModel);
            }

            // Commits in list order, so the fixed parameters reach the device before the DDC
            // settings.
            pvms.ToList().ForEach(p => p.CommitDeferredWrite());

            // The null-conditional and FirstOrDefault skip this step when the device is not a
            // board or no chip has the parameter.
            var pm = (wizard.Device as BoardBase)?.Children.OfType<ChipBase>().SelectMany(c => c.Parameters).FirstOrDefault(p => p.UniqueId == "jtx_low_encode") as IDeviceParameter<int>;
            if (pm != null)
            {
                // For example, a computed lane rate of 5 000 000 000 gives 1, and 10 000 000 000
                // gives 0.
                pm.Data = (laneLineRateParameter.ParameterValue < 6250000000) ? 1 : 0;
            }
            return true;
        }

        /// <summary>
        /// Method is called when any parameter is changed in the wizard GUI.
        /// </summary>
        /// <param name="parameter">parameter that has been updated</param>
        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
            // With app mode 0 there are no DDCs, and the chip decimation exponent is forced to 0,
            // so Fout equals Fadc.
            int numDdcs = NumberOfDdcs();

            if (numDdcs == 0)
            {
                this.chipDecimationParameter.ParameterValue = 0;
            }
            else
            {
                // Starts at int.MaxValue so that the first DDC's exponent always replaces it.
                int minExp = int.MaxValue;
                for (int ddc = 0; ddc < Math.Min(numDdcs, 2); ddc++)
                {
                    // For example, DDC0 with dec_sel 1 and c2r 0 gives 2 + 1 = 3, while DDC1 with
                    // dec_sel 3 and c2r 1 gives 0. The chip exponent becomes 0.
                    minExp = Math.Min(minExp, DdcDecimationExponent(ddc));
                }
                this.chipDecimationParameter.ParameterValue = minExp;
            }

            // Only DDCs 0 and 1 have wizard controls. In the four-DDC mode, NumberOfDdcs returns 4
            // and the other loops are limited to these two DDCs.
            for (int ddc = 0; ddc <= 1; ddc++)
            {
                // With numDdcs 1, DDC1's controls are hidden. With 2 or 4, both DDCs are shown.
                wizardParameters.First(x => x.Id == $"ddc_{ddc}_i_sel").IsHidden = ddc >= numDdcs;
                wizardParameters.First(x => x.Id == $"ddc_{ddc}_q_sel").IsHidden = ddc >= numDdcs;
                wizardParameters.First(x => x.Id == $"ddc_{ddc}_c2r_en").IsHidden = ddc >= numDdcs;
                wizardParameters.First(x => x.Id == $"ddc_{ddc}_dec_sel").IsHidden = ddc >= numDdcs;
                wizardParameters.First(x => x.Id == $"ddc_{ddc}_bandwidth").IsHidden = ddc >= numDdcs;
            }

            // Visibility is already updated above. The guard skips only the recalculation.
            if (!calculating)
            {
                calculating = true;
                CalculateValues();
                calculating = false;
            }

        }

        /// <summary>
        /// The order matters: Fout needs Fadc and the chip exponent, the bandwidths need Fadc, and
        /// the lane rate needs both M and Fout.
        /// </summary>
        private void CalculateValues()
        {
            int numDdcs = NumberOfDdcs();

            // Compute FADC
            int divisor = (clockDividerParameter.ParameterValue == 0) ? 1 :
                (clockDividerParameter.ParameterValue == 1) ? 2 :
                (clockDividerParameter.ParameterValue == 3) ? 4 :
                8;
            // The divider maps 0 to 1, 1 to 2 and 3 to 4; any other value, 2 included, divides by
            // 8. For example, 4e9 with clkdiv_ratio 1 gives Fadc = 2e9.
            this.fadcParameter.ParameterValue = this.clockInParameter.ParameterValue / divisor;

            // Compute FOUT
            decimal f1 = (decimal)Math.Pow(2, chipDecimationParameter.ParameterValue);
            // For example, Fadc 2e9 with chip exponent 3 gives Fout = 2e9 / 8 = 250e6.
            this.foutParameter.ParameterValue = this.fadcParameter.ParameterValue / f1;

            // These ids are compared with each parameter's UniqueId, not its wizard Id, and only
            // parameters that are not hidden count.
            var c2EnableIds = "ddc_0_c2r_en,ddc_1_c2r_en,ddc_2_c2r_en,ddc_3_c2r_en".Split(',');

            // An application will need a way to describe if the JESD rate needs tweaking.
            var enabledC2params =
                this.wizardParameters
                .Where(p => !p.IsHidden && c2EnableIds.Contains(p.ParameterViewModel.Parameter.UniqueId))
                .Select(p => p.ParameterViewModel as DeviceParameterViewModel<int>)
                .ToArray();
            // This is false when no enable parameter is visible, because Any() is false. It is
            // true only if every visible one equals 1.
            bool usingOnlyC2r = enabledC2params.Any() && enabledC2params.All(p => p.ParameterValue == 1);

            if (numDdcs > 0)
            {
                // Set here only in DDC modes. The full-bandwidth case is set later, from M.
                this.chipIOnlyParameter.ParameterValue = (usingOnlyC2r && numDdcs > 0) ? 1 : 0;
            }

            // Only the two DDCs with wizard controls get a bandwidth, even in the four-DDC mode.
            for (int ddc = 0; ddc < Math.Min(numDdcs, 2); ddc++)
            {
                var test = this.wizardParameters.First(x => x.Id == $"ddc_{ddc}_bandwidth").ParameterViewModel as DeviceParameterViewModel<decimal>;
                var c2r = this.wizardParameters.First(x => x.Id == $"ddc_{ddc}_c2r_en").ParameterViewModel as DeviceParameterViewModel<int>;
                if (test != null && c2r != null)
                {
                    // Bandwidth is Fadc / 2^exponent × 0.77 with c2r off, or × 0.385 with c2r on.
                    // For example, Fadc 2e9 with dec_sel 1 and c2r 0 gives an exponent of 3, so
                    // 250e6 × 0.77 = 192.5e6.
                    test.ParameterValue = this.fadcParameter.ParameterValue / (decimal)(Math.Pow(2, DdcDecimationExponent(ddc))) * ((c2r.ParameterValue == 0) ? (decimal)0.77 : (decimal)0.385);
                }
            }

            // Both branches below set this visibility again, so only the DDC branch's final state
            // depends on this line.
            wizardParameters.First(p => p.Id == "jtx_quick_cfg_M_FullBW").IsHidden = true;

            // A channel whose hardware power mode reads 3 adds nothing to M.
            bool allowAwg = adcChannelPowerModeParameter.GetData(0, DeviceDataLevel.HardwareData) != 3;
            bool allowBwg = adcChannelPowerModeParameter.GetData(1, DeviceDataLevel.HardwareData) != 3;

            int M = 0;
            if (numDdcs == 0)
            {
                this.wizardParameters.First(p => p.Id == "jtx_quick_cfg_M_FullBW").IsHidden = false;
                this.wizardParameters.First(p => p.Id == "jtx_quick_cfg_M").IsHidden = true;
                // With no DDCs, M is taken directly from the full-bandwidth selector instead of
                // being counted.
                M = this.jtxQuickCfgMFullBWparameter.ParameterValue;
            }
            else
            {
                this.wizardParameters.First(p => p.Id == "jtx_quick_cfg_M_FullBW").IsHidden = true;
                this.wizardParameters.First(p => p.Id == "jtx_quick_cfg_M").IsHidden = false;
                for (int ddc = 0; ddc < Math.Min(numDdcs, 2); ddc++)
                {
                    int c2rMode = (this.wizardParameters.First(x => x.Id == $"ddc_{ddc}_c2r_en").ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue;
                    int i = (this.wizardParameters.First(x => x.Id == $"ddc_{ddc}_i_sel").ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue;
                    int q = (this.wizardParameters.First(x => x.Id == $"ddc_{ddc}_q_sel").ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue;

                    if ((allowAwg && (i == 0 || q == 0)) || (allowBwg && (i == 1 || q == 1)))
                    {
                        M += (c2rMode == 1) ? 1 : 2;
                    }
                }
            }

            // M of 0 or 1 maps to 0, M of 2 to 1, M of 3 or 4 to 2, and larger values to 3. For
            // example, M = 4 stores 2.
            this.jtxQuickCfgMparameter.ParameterValue = (M <= 1) ? 0 :
                                                        (M <= 2) ? 1 :
                                                        (M <= 4) ? 2 : 3;
            if (numDdcs == 0)
            {
                // In full-bandwidth mode, chip_i_only is 1 only when M is 1.
                this.chipIOnlyParameter.ParameterValue = (numDdcs == 0 && M == 1) ? 1 : 0;
            }

            // Compute Lane Line Rate
            var L = (decimal)Math.Pow(2, jtxQuickCfgLparameter.ParameterValue);
            // FC is 8 when jtx_np_cfg is 7, otherwise 16.
            var FC = (decimal)(jtxNprimeParameter.ParameterValue == 7 ? 8 : 16);
            // Lane rate = M × FC × 1.25 × Fout / 2^L, and the ref clock below is that rate / 20.
            // For example, M 4, FC 16, Fout 250e6 and an L setting of 2 give 4 × 16 × 1.25 × 250e6
            // / 4 = 5e9, and a ref clock of 250e6.
            this.laneLineRateParameter.ParameterValue = M * FC * (decimal)1.25 * this.foutParameter.ParameterValue / L;

            // Compute Ref Clock
            this.refClockParameter.ParameterValue = this.laneLineRateParameter.ParameterValue / 20;
        }

        /// <summary>
        /// App mode 0, 1 and 2 give that many DDCs. Any other value gives 4.
        /// </summary>
        private int NumberOfDdcs()
        {
            return (chipAppModeParameter.ParameterValue == 0) ? 0 :
                   (chipAppModeParameter.ParameterValue == 1) ? 1 :
                   (chipAppModeParameter.ParameterValue == 2) ? 2 :
                   4;
        }

        /// <summary>
        /// Returns the base-2 exponent of a DDC's decimation. Only DDCs 0 and 1 have the dec_sel
        /// and c2r_en parameters it looks up.
        /// </summary>
        private int DdcDecimationExponent(int Ddc)
        {
            var decimationExp = this.wizardParameters.First(x => x.Id == $"ddc_{Ddc}_dec_sel").ParameterViewModel as DeviceParameterViewModel<int>;
            var c2rEnabled = this.wizardParameters.First(x => x.Id == $"ddc_{Ddc}_c2r_en").ParameterViewModel as DeviceParameterViewModel<int>;
            // dec_sel 3 means exponent 0. Otherwise dec_sel + 1, so 0 gives 1 and 2 gives 3.
            int DecimationRate = (decimationExp.ParameterValue == 3) ? 0 : decimationExp.ParameterValue + 1;
            // With c2r off the exponent gains one. For example, dec_sel 0 with c2r 0 returns 2, a
            // factor of 4.
            int additionalFactor = (c2rEnabled.ParameterValue == 0) ? 1 : 0;

            return (DecimationRate + additionalFactor);
        }
    }
}
