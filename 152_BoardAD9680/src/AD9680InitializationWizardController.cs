/*
 * Keeps an ADC initialization wizard's fields consistent with each other and writes them to the
 * device. Initialize looks up the wizard's step parameters by Id, caches their view models, and
 * finds a paged power-mode parameter on the board's chips. ParameterDataChanged runs on each edit.
 * It derives the DDC count from the application mode, sets chip decimation to the smallest per-DDC
 * exponent, shows or hides per-DDC fields, and then calls CalculateValues. CalculateValues derives
 * sample rate, output rate, bandwidths, M, I-only, lane rate and reference clock.
 * ExecuteWizardAction commits deferred writes, then sets low-encode mode from the lane rate;
 * Initialize must run first because every other method uses the cached fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace Board.AD9680
{
    public class AD9680InitializationWizardController : IWizardController
    {
        #region Global Parameters

        /// <summary>
        /// Flattened parameters of all steps, searched by Id with First, which throws if an Id is
        /// absent.
        /// </summary>
        List<WizardStepParameterViewModel> wizardParameters;

        DeviceParameterViewModel<decimal> clockInParameter;
        DeviceParameterViewModel<int> clockDividerParameter;
        DeviceParameterViewModel<decimal> fadcParameter;
        DeviceParameterViewModel<int> chipDecimationParameter;
        DeviceParameterViewModel<int> chipAppModeParameter;
        /// <summary>
        /// Read per page, with page 0 and page 1 giving the two channels' power modes from the
        /// hardware cache.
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
        /// Set while CalculateValues runs, so a ParameterDataChanged call arriving during
        /// calculation skips recalculating.
        /// </summary>
        bool calculating;

        #endregion

        public void Initialize(WizardViewModel wizard)
        {
            // get all parameters
            wizardParameters = wizard.Steps.SelectMany(s => s.Parameters).ToList();

            #region Get Elements

            // The as casts yield null if a view model has a different value type, so each Id must
            // map to the declared type.
            clockInParameter = wizardParameters.First(p => p.Id == "ClockInput").ParameterViewModel as DeviceParameterViewModel<decimal>;
            clockDividerParameter = wizardParameters.First(p => p.Id == "clkdiv_ratio").ParameterViewModel as DeviceParameterViewModel<int>;
            fadcParameter = wizardParameters.First(p => p.Id == "Fs").ParameterViewModel as DeviceParameterViewModel<decimal>;
            chipDecimationParameter = wizardParameters.First(p => p.Id == "chip_dec_ratio").ParameterViewModel as DeviceParameterViewModel<int>;
            chipAppModeParameter = wizardParameters.First(p => p.Id == "chip_app_mode").ParameterViewModel as DeviceParameterViewModel<int>;
            ChannelSwapParameter = wizardParameters.First(p => p.Id == "dformat_chan_swap").ParameterViewModel as DeviceParameterViewModel<int>;

            foutParameter = wizardParameters.First(p => p.Id == "Fout").ParameterViewModel as DeviceParameterViewModel<decimal>;
            jtxQuickCfgMparameter = wizardParameters.First(p => p.Id == "jtx_quick_cfg_M").ParameterViewModel as DeviceParameterViewModel<int>;
            jtxQuickCfgMFullBWparameter = wizardParameters.First(p => p.Id == "jtx_quick_cfg_M_FullBW").ParameterViewModel as DeviceParameterViewModel<int>;
            jtxQuickCfgLparameter = wizardParameters.First(p => p.Id == "jtx_quick_cfg_L").ParameterViewModel as DeviceParameterViewModel<int>;
            jtxQuickCfgFparameter = wizardParameters.First(p => p.Id == "jtx_quick_cfg_F").ParameterViewModel as DeviceParameterViewModel<int>;
            jtxNprimeParameter = wizardParameters.First(p => p.Id == "jtx_np_cfg").ParameterViewModel as DeviceParameterViewModel<int>;
            laneLineRateParameter = wizardParameters.First(p => p.Id == "LaneLineRate").ParameterViewModel as DeviceParameterViewModel<decimal>;
            refClockParameter = wizardParameters.First(p => p.Id == "RefClock").ParameterViewModel as DeviceParameterViewModel<decimal>;
            chipIOnlyParameter = wizardParameters.First(p => p.Id == "chip_i_only").ParameterViewModel as DeviceParameterViewModel<int>;

            BoardBase board = wizard.Device as BoardBase;
            // Searched by UniqueId across every chip child of the board; FirstOrDefault gives null
            // when no chip has it.
            adcChannelPowerModeParameter = board.Children.OfType<ChipBase>().SelectMany(c => c.Parameters).FirstOrDefault(p => p.UniqueId == "chan_pwr_mode") as IPagedDeviceParameter<int>;


            // fire off an initial update
            ParameterDataChanged(null);
            // Runs the calculation again using the decimation and visibility that
            // ParameterDataChanged has just set.
            CalculateValues();
            #endregion
        }

        public void Dispose(WizardViewModel wizard)
        { }

        /// <summary>
        /// Every step is accepted; no per-step checks are made.
        /// </summary>
        public bool ValidateStep(WizardStepViewModel step)
        {
            return true;
        }

        /// <summary>
        /// No custom control is supplied for any step.
        /// </summary>
        public object StepControl(WizardStepViewModel step)
        {
            return null;
        }

        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            // get parameters that should be written
            List<DeviceParameterViewModel> parameters = new List<DeviceParameterViewModel>();
            parameters.Add(clockInParameter);
            parameters.Add(clockDividerParameter);
            parameters.Add(fadcParameter);
            parameters.Add(chipDecimationParameter);
            parameters.Add(chipAppModeParameter);
            parameters.Add(foutParameter);
            parameters.Add(jtxQuickCfgMparameter);
            parameters.Add(jtxQuickCfgMFullBWparameter);
            parameters.Add(jtxQuickCfgLparameter);
            parameters.Add(jtxQuickCfgFparameter);
            parameters.Add(jtxNprimeParameter);
            parameters.Add(laneLineRateParameter);
            parameters.Add(refClockParameter);
            parameters.Add(chipIOnlyParameter);
            parameters.Add(ChannelSwapParameter);

            // All four DDCs' fields are committed whether hidden or not; the bandwidth fields are
            // not in the list.
            for (int i = 0; i <= 3; i++)
            {
                parameters.Add(wizardParameters.First(x => x.Id == $"ddc_{i}_i_sel").ParameterViewModel);
                parameters.Add(wizardParameters.First(x => x.Id == $"ddc_{i}_q_sel").ParameterViewModel);
                parameters.Add(wizardParameters.First(x => x.Id == $"ddc_{i}_c2r_en").ParameterViewModel);
                parameters.Add(wizardParameters.First(x => x.Id == $"ddc_{i}_dec_sel").ParameterViewModel);
            }

            // commit 
            parameters.ToList().ForEach(p => p.CommitDeferredWrite());
            
            // set the low encode mode from the lane line rate
            var board = wizard.Device as BoardBase;
            // If the device is not a BoardBase or no chip has this parameter, the result is null
            // and the write is skipped.
            var jtxLowEncode = board?.Children.OfType<ChipBase>().SelectMany(c => c.Parameters).FirstOrDefault(p => p.UniqueId == "jtx_low_encode") as IDeviceParameter<int>;
            if (jtxLowEncode != null)
            {
                // Compared in bits per second: a lane rate of 10e9 gives 0, and 3.75e9 gives 1.
                jtxLowEncode.Data = laneLineRateParameter.ParameterValue >= 6250000000m ? 0 : 1;
            }
            
            return true;
        }

        /// <summary>
        /// The argument is not read, so Initialize can pass null; every change triggers a full
        /// recompute.
        /// </summary>
        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
            // calculate required ddcs:
            var ddcs = NumberOfDdcs();

            // show/hide DDC params
            if (ddcs == 0)
            {
                // With no DDCs the output runs at the full sample rate, so decimation is zero.
                chipDecimationParameter.ParameterValue = 0;
            }
            else
            {
                int min = int.MaxValue;
                for (int i = 0; i < ddcs; i++)
                {
                    // Example: DDC0 with dec_sel 1 and c2r 0 gives 3, and DDC1 with dec_sel 3 and
                    // c2r 1 gives 0, so min is 0.
                    min = Math.Min(min, DdcDecimationExponent(i));
                }
                chipDecimationParameter.ParameterValue = min;
            }

            for (int i = 0; i <= 3; i++)
            {
                // Fields of DDCs at index ddcs and above are hidden; for example, with two DDCs,
                // DDC 2 and DDC 3 are hidden.
                wizardParameters.First(x => x.Id == $"ddc_{i}_i_sel").IsHidden = i >= ddcs;
                wizardParameters.First(x => x.Id == $"ddc_{i}_q_sel").IsHidden = i >= ddcs;
                wizardParameters.First(x => x.Id == $"ddc_{i}_c2r_en").IsHidden = i >= ddcs;
                wizardParameters.First(x => x.Id == $"ddc_{i}_dec_sel").IsHidden = i >= ddcs;
                wizardParameters.First(x => x.Id == $"ddc_{i}_bandwidth").IsHidden = i >= ddcs;
            }

            // The flag is cleared only after CalculateValues returns, so an exception there leaves
            // it set and later edits skip recalculation.
            if (!calculating)
            {
                calculating = true;
                CalculateValues();
                calculating = false;
            }
        }

        /// <summary>
        /// Order matters: Fs feeds Fout and the bandwidths, Fout feeds the lane rate, and the lane
        /// rate feeds the reference clock.
        /// </summary>
        private void CalculateValues()
        {
            // calculate required ddcs:
            var ddcs = NumberOfDdcs();

            // offset digital clock
            var clockDivider = (clockDividerParameter.ParameterValue == 0) ? 1 : (clockDividerParameter.ParameterValue == 1) ? 2 : (clockDividerParameter.ParameterValue == 3) ? 4 : 8;
            // Divider values 0, 1 and 3 map to 1, 2 and 4; any other value, including 2, maps to
            // 8. Example: 3e9 input with value 1 gives Fs 1.5e9.
            fadcParameter.ParameterValue = (clockInParameter.ParameterValue / clockDivider);

            // calculate output data rate
            decimal dataRateDivisor = (decimal)Math.Pow(2, chipDecimationParameter.ParameterValue);
            // Example: Fs 1.5e9 with decimation exponent 3 gives Fout 187.5e6.
            foutParameter.ParameterValue = fadcParameter.ParameterValue / dataRateDivisor;

            // DDCs bypass I-Only path when complex-to-real is enabled
            var c2rModeEnables = new [] { "ddc_0_c2r_en", "ddc_1_c2r_en", "ddc_2_c2r_en", "ddc_3_c2r_en" };
            // Only visible c2r fields count, so visibility set by ParameterDataChanged must
            // already be current; isReal needs at least one such field and all of them set to 1.
            var c2rParams = wizardParameters.Where(p => !p.IsHidden && c2rModeEnables.Contains(p.ParameterViewModel.Parameter.UniqueId))
                .Select(p => p.ParameterViewModel as DeviceParameterViewModel<int>).ToArray();
            bool isReal = c2rParams.Any() && c2rParams.All(p => p.ParameterValue == 1);

            // determine I-Only (0 - both path are used, 1 - only I path is used)
            if (ddcs > 0)
            {
                // Set here only when DDCs are in use; with no DDCs, I-only is set further down
                // from the M count.
                chipIOnlyParameter.ParameterValue = (isReal && ddcs >= 1) ? 1 : 0;
            }

            // update Lane Data Rate
            for (int i = 0; i < ddcs; i++)
            {
                var bandwidthLimitParam = wizardParameters.First(x => x.Id == $"ddc_{i}_bandwidth").ParameterViewModel as DeviceParameterViewModel<decimal>;
                var isComplexParam = wizardParameters.First(x => x.Id == $"ddc_{i}_c2r_en").ParameterViewModel as DeviceParameterViewModel<int>;
                if (bandwidthLimitParam != null && isComplexParam != null)
                {
                    // Example: Fs 1.5e9, exponent 3 with c2r 0 gives 187.5e6 × 0.77 = 144.375e6;
                    // c2r 1 gives exponent 2 and 375e6 × 0.385, the same value.
                    bandwidthLimitParam.ParameterValue = fadcParameter.ParameterValue / (decimal)Math.Pow(2, DdcDecimationExponent(i)) * (isComplexParam.ParameterValue == 0 ? 0.77m : 0.385m);
                }
            }

            // M Parameters
            var fullBWJtxParam = wizardParameters.First(p => p.Id == "jtx_quick_cfg_M_FullBW");
            // Both branches below set the visibility of this field again.
            fullBWJtxParam.IsHidden = true;

            var powerModeDdc0 = adcChannelPowerModeParameter.GetData(0, DeviceDataLevel.HardwareCache);
            var powerModeDdc1 = adcChannelPowerModeParameter.GetData(1, DeviceDataLevel.HardwareCache);
            // Any power-mode value other than 3 sets the low-power flag for that channel.
            bool isALowPowerMode = powerModeDdc0 != 3;
            bool isBLowPowerMode = powerModeDdc1 != 3;

            int Lparam = 0;
            if (ddcs == 0)
            {
                wizardParameters.First(p => p.Id == "jtx_quick_cfg_M_FullBW").IsHidden = false;
                wizardParameters.First(p => p.Id == "jtx_quick_cfg_M").IsHidden = true;

                // With no DDCs, the count comes straight from the full-bandwidth M selection.
                Lparam = jtxQuickCfgMFullBWparameter.ParameterValue;
            }
            else
            {
                wizardParameters.First(p => p.Id == "jtx_quick_cfg_M_FullBW").IsHidden = true;
                wizardParameters.First(p => p.Id == "jtx_quick_cfg_M").IsHidden = false;

                for (int i = 0; i < ddcs; i++)
                {
                    int isComplex = (wizardParameters.First(x => x.Id == $"ddc_{i}_c2r_en").ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue;
                    int selI = (wizardParameters.First(x => x.Id == $"ddc_{i}_i_sel").ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue;
                    int selQ = (wizardParameters.First(x => x.Id == $"ddc_{i}_q_sel").ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue;

                    // A DDC adds 1 with c2r enabled, or 2 otherwise, when it selects a channel
                    // whose flag is set. Example: two DDCs, both c2r 0 and selecting 0, with
                    // channel A's flag set, give 4.
                    if ((isALowPowerMode && (selI == 0 || selQ == 0)) || (isBLowPowerMode && (selI == 1 || selQ == 1)))
                    {
                        Lparam += (isComplex == 1 ? 1 : 2);
                    }
                }
            }

            // Counts of 0 or 1 map to 0, 2 maps to 1, 3 or 4 map to 2, and anything larger maps to
            // 3; a count of 4 gives 2.
            jtxQuickCfgMparameter.ParameterValue = (Lparam <= 1) ? 0 : (Lparam <= 2) ? 1 : (Lparam <= 4) ? 2 : 3;

            // I-Only mode
            if (ddcs == 0)
            {
                // With no DDCs, I-only is enabled only when the full-bandwidth count is exactly 1.
                chipIOnlyParameter.ParameterValue = (ddcs == 0 && Lparam == 1) ? 1 : 0;
            }

            // LaneRate
            var encoderRate = (decimal)Math.Pow(2, jtxQuickCfgLparameter.ParameterValue);
            // An N' selection of 7 gives 8 bits; any other value gives 16.
            var nPrime = (jtxNprimeParameter.ParameterValue == 7) ? 8 : 16;
            // Example: count 4, N' 16, Fout 187.5e6 and divisor 4 give 4 × 16 × 1.25 × 187.5e6 / 4
            // = 3.75e9.
            laneLineRateParameter.ParameterValue = Lparam * nPrime * 1.25m * foutParameter.ParameterValue / encoderRate;

            // Reference clock is one twentieth of the lane rate: 3.75e9 gives 187.5e6.
            refClockParameter.ParameterValue = laneLineRateParameter.ParameterValue / 20;
        }

        /// <summary>
        /// App modes 0, 1 and 2 map to that many DDCs; any other value maps to 4.
        /// </summary>
        private int NumberOfDdcs()
        {
            // calculate required ddcs:
            return chipAppModeParameter.ParameterValue == 0 ? 0 : (chipAppModeParameter.ParameterValue == 1) ? 1 : (chipAppModeParameter.ParameterValue == 2) ? 2 : 4;
        }

        /// <summary>
        /// Selection 3 means no decimation step, other selections add one; a disabled c2r adds one
        /// more. Example: dec_sel 0 and c2r 0 give exponent 2.
        /// </summary>
        private int DdcDecimationExponent(int Ddc)
        {
            // mapping between the Parameters Viewmodel and the dropdown
            var selectModes = wizardParameters.First(x => x.Id == $"ddc_{Ddc}_dec_sel").ParameterViewModel as DeviceParameterViewModel<int>;
            var complexMode = wizardParameters.First(x => x.Id == $"ddc_{Ddc}_c2r_en").ParameterViewModel as DeviceParameterViewModel<int>;
            int dec = (selectModes.ParameterValue == 3) ? 0 : (selectModes.ParameterValue + 1);
            return dec + ((complexMode.ParameterValue == 0) ? 1 : 0);
        }
    }
}
