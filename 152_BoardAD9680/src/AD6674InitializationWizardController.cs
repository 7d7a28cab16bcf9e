/*
 * Links the parameters of a chip initialization wizard and derives dependent values from what the
 * user picks. Initialize finds each wizard parameter by Id and two paged chip parameters on the
 * board, then runs ParameterDataChanged and CalculateValues. ParameterDataChanged chooses the chip
 * decimation from the application mode and DDC settings, sets which parameters are hidden, then
 * recomputes through CalculateValues. CalculateValues chains sample rate, output rate, per-DDC
 * bandwidth, JESD M, lane line rate and reference clock from those inputs. ExecuteWizardAction
 * commits the deferred writes and sets jtx_low_encode from the computed lane line rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;

namespace Board.AD9680
{
    #region Wizard controllers

    /// <summary>
    /// Visibility set in ParameterDataChanged feeds CalculateValues, which selects c2r_en
    /// parameters by IsHidden, so the two must run in that order.
    /// </summary>
    public class AD6674InitializationWizardController : IWizardController
    {
        /// <summary>
        /// Every step's parameters flattened into one list; the lookups below use First, so any Id
        /// missing from the wizard throws InvalidOperationException.
        /// </summary>
        private List<WizardStepParameterViewModel> wizardParameters;

        private DeviceParameterViewModel<decimal> clockInParameter;
        private DeviceParameterViewModel<int> clockDividerParameter;
        private DeviceParameterViewModel<decimal> fadcParameter;
        private DeviceParameterViewModel<int> chipDecimationParameter;
        private DeviceParameterViewModel<int> chipAppModeParameter;
        /// <summary>
        /// Taken from the board's chips rather than the wizard; CalculateValues reads it per
        /// channel at hardware level.
        /// </summary>
        private IPagedDeviceParameter<int> adcChannelPowerModeParameter;
        private DeviceParameterViewModel<decimal> laneLineRateParameter;
        private DeviceParameterViewModel<decimal> refClockParameter;
        private DeviceParameterViewModel<decimal> foutParameter;
        private DeviceParameterViewModel<int> jtxQuickCfgMparameter;
        private DeviceParameterViewModel<int> jtxQuickCfgMFullBWparameter;
        private DeviceParameterViewModel<int> jtxQuickCfgLparameter;
        private DeviceParameterViewModel<int> jtxQuickCfgFparameter;
        private DeviceParameterViewModel<int> jtxNprimeParameter;
        private DeviceParameterViewModel<int> chipIOnlyParameter;
        private DeviceParameterViewModel<int> ChannelSwapParameter;

        private DeviceParameterViewModel<int> nsrDec2_A_Parameter;
        private DeviceParameterViewModel<int> nsrDec2_B_Parameter;
        private DeviceParameterViewModel<int> nsrBW_A_Parameter;
        private DeviceParameterViewModel<int> nsrBW_B_Parameter;

        private DeviceParameterViewModel<int> vdrComplexParameter;
        private DeviceParameterViewModel<int> vdrBWParameter;
        /// <summary>
        /// Written only in application mode 8 when complex output is off, through wrappers 0 and 1.
        /// </summary>
        IPagedDeviceParameter<byte> vdr_tw;

        /// <summary>
        /// Re-entrancy flag: if setting values inside CalculateValues leads back into
        /// ParameterDataChanged, the nested call skips a second CalculateValues.
        /// </summary>
        private bool calculating;


        public void Initialize(WizardViewModel wizard)
        {
            wizardParameters = wizard.Steps
                .SelectMany(s => s.Parameters)
                .ToList();

            // The as-cast gives null if a parameter's view model has another value type.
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

            nsrBW_A_Parameter = wizardParameters.First(p => p.Id == "nsr_bw_mode[0]").ParameterViewModel as DeviceParameterViewModel<int>;
            nsrBW_B_Parameter = wizardParameters.First(p => p.Id == "nsr_bw_mode[1]").ParameterViewModel as DeviceParameterViewModel<int>;
            nsrDec2_A_Parameter = wizardParameters.First(p => p.Id == "nsr_dec2_en[0]").ParameterViewModel as DeviceParameterViewModel<int>;
            nsrDec2_B_Parameter = wizardParameters.First(p => p.Id == "nsr_dec2_en[1]").ParameterViewModel as DeviceParameterViewModel<int>;
                     
            vdrComplexParameter = wizardParameters.First(p => p.Id == "vdr_complex_en").ParameterViewModel as DeviceParameterViewModel<int>;
            vdrBWParameter = wizardParameters.First(p => p.Id == "vdr_sel_wideband").ParameterViewModel as DeviceParameterViewModel<int>;

            // Device must be a BoardBase here, since board is dereferenced without a null check.
            var board = wizard.Device as BoardBase;

            // FirstOrDefault can yield null, and CalculateValues calls GetData on this without a
            // check, so a chip must expose chan_pwr_mode.
            adcChannelPowerModeParameter = board.Children.OfType<ChipBase>()
                .SelectMany(c => c.Parameters).FirstOrDefault(p => p.UniqueId == "chan_pwr_mode")
                as IPagedDeviceParameter<int>;

            vdr_tw = board.Children.OfType<ChipBase>()
                .SelectMany(c => c.Parameters).FirstOrDefault(p => p.UniqueId == "vdr_freq")
                as IPagedDeviceParameter<byte>; 

            // ParameterDataChanged sets decimation and visibility first; since calculating is
            // false it also runs CalculateValues, so values are computed twice on start.
            ParameterDataChanged(null);
            CalculateValues();
        }

        public void Dispose(WizardViewModel wizard)
        {

        }

        /// <summary>
        /// Every step is accepted and no custom step control is supplied.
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
            // Parameters whose deferred writes are committed when the wizard finishes; the
            // computed DDC bandwidths are left out.
            var relevantParameters = new List<DeviceParameterViewModel>
            {
                clockInParameter,
                clockDividerParameter,
                fadcParameter,
                chipDecimationParameter,
                chipAppModeParameter,
                foutParameter,
                jtxQuickCfgMparameter,
                jtxQuickCfgMFullBWparameter,
                jtxQuickCfgLparameter,
                jtxQuickCfgFparameter,
                jtxNprimeParameter,
                laneLineRateParameter,
                refClockParameter,
                chipIOnlyParameter,
                ChannelSwapParameter,
                nsrBW_A_Parameter,
                nsrBW_B_Parameter,
                nsrDec2_A_Parameter,                
                nsrDec2_B_Parameter,
                vdrBWParameter,
                vdrComplexParameter,
            };

            // Adds the selection, c2r and decimation parameters of all four DDCs, hidden or not.
            for (int Ddc = 0; Ddc <= 3; Ddc++)
            {
                relevantParameters.Add(wizardParameters.First(x => x.Id == $"ddc_{Ddc}_i_sel").ParameterViewModel);
                relevantParameters.Add(wizardParameters.First(x => x.Id == $"ddc_{Ddc}_q_sel").ParameterViewModel);
                relevantParameters.Add(wizardParameters.First(x => x.Id == $"ddc_{Ddc}_c2r_en").ParameterViewModel);
                relevantParameters.Add(wizardParameters.First(x => x.Id == $"ddc_{Ddc}_dec_sel").ParameterViewModel);
            }
                      
            relevantParameters.ToList().ForEach(p => p.CommitDeferredWrite());

            var board = wizard.Device as BoardBase;
            // The null-conditional lets a missing board or chip parameter skip the jtx_low_encode
            // write.
            var jtxLowEnParam = board?.Children.OfType<ChipBase>()
                       .SelectMany(c => c.Parameters).FirstOrDefault(p => p.UniqueId == "jtx_low_encode")
                       as IDeviceParameter<int>;

            if (jtxLowEnParam != null)
            {                
                // Below 6.25e9 the flag becomes 1, otherwise 0; a lane rate of 5e9 gives 1, one of
                // 7.5e9 gives 0.
                jtxLowEnParam.Data = laneLineRateParameter.ParameterValue < 6.25M * 1e9M ? 1 : 0;
            }

            return true;
        }


        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
            // Application modes 0, 7, 8 and any unlisted mode give zero DDCs, so the first branch
            // handles them.
            int ddcNumber = NumberOfDdcs();

            // Set the decimation to the max (or 0 when DDCs are disabled)
            if (ddcNumber == 0)
            {
                // Mode 7 with both NSR decimate-by-2 enables on sets decimation exponent 1, a
                // factor of 2.
                if (chipAppModeParameter.ParameterValue == 7 && nsrDec2_A_Parameter.ParameterValue == 1 && nsrDec2_B_Parameter.ParameterValue == 1)
                    chipDecimationParameter.ParameterValue = 1;
                else if (chipAppModeParameter.ParameterValue == 8)
                {
                    // With complex output off, wideband selection is forced to 0 and locked, and
                    // both vdr_tw pages get 0b10; with it on, the selection is editable again.
                    if (vdrComplexParameter.ParameterValue == 0)
                    {
                        vdrBWParameter.ParameterValue = 0;
                        vdrBWParameter.ParameterIsReadOnly = true;
                        vdr_tw.Wrappers[0].Data = 0b10;
                        vdr_tw.Wrappers[1].Data = 0b10;
                    }
                    else
                        vdrBWParameter.ParameterIsReadOnly = false;

                    chipDecimationParameter.ParameterValue = 0;
                }
                else
                    chipDecimationParameter.ParameterValue = 0;
            }
            else
            {
                // Find the total decimation being applied
                int exponent = int.MaxValue;
                // The smallest DDC exponent sets the chip decimation; DDC0 at 3 and DDC1 at 2 give
                // 2. With at least one DDC, int.MaxValue never survives.
                for (int x = 0; x < ddcNumber; x++)
                {
                    exponent = Math.Min(exponent, DdcDecimationExponent(x));
                }

                chipDecimationParameter.ParameterValue = exponent;
            }

            // Set the visibility of the DDC parameters based on the 
            // number of DDCs being used
            for (int x = 0; x <= 3; x++)
            {
                // DDCs at or beyond the active count are hidden; with two DDCs, DDC 2 and 3 are
                // hidden.
                wizardParameters.First(i => i.Id == $"ddc_{x}_i_sel").IsHidden = x >= ddcNumber;
                wizardParameters.First(i => i.Id == $"ddc_{x}_q_sel").IsHidden = x >= ddcNumber;
                wizardParameters.First(i => i.Id == $"ddc_{x}_c2r_en").IsHidden = x >= ddcNumber;
                wizardParameters.First(i => i.Id == $"ddc_{x}_dec_sel").IsHidden = x >= ddcNumber;
                wizardParameters.First(i => i.Id == $"ddc_{x}_bandwidth").IsHidden = x >= ddcNumber;
            }

            // NSR settings show only in application mode 7.
            wizardParameters.First(x => x.Id == "nsr_dec2_en[0]").IsHidden = chipAppModeParameter.ParameterValue != 7;
            wizardParameters.First(x => x.Id == "nsr_bw_mode[0]").IsHidden = chipAppModeParameter.ParameterValue != 7;
            wizardParameters.First(x => x.Id == "nsr_dec2_en[1]").IsHidden = chipAppModeParameter.ParameterValue != 7;
            wizardParameters.First(x => x.Id == "nsr_bw_mode[1]").IsHidden = chipAppModeParameter.ParameterValue != 7;

            // VDR settings show only in application mode 8.
            wizardParameters.First(x => x.Id == "vdr_complex_en").IsHidden = chipAppModeParameter.ParameterValue != 8;
            wizardParameters.First(x => x.Id == "vdr_sel_wideband").IsHidden = chipAppModeParameter.ParameterValue != 8;

            if (!calculating)
            {
                calculating = true;
                CalculateValues();
                calculating = false;
            }
        }

        private void CalculateValues()
        {

            int ddcNumber = NumberOfDdcs();
            // Divider code 0 gives 1, 1 gives 2, 3 gives 4, and any other code, 2 included, gives
            // 8. ClockInput 3e9 with code 1 gives Fs 1.5e9.
            int clkDivRation = clockDividerParameter.ParameterValue == 0 ? 1 : clockDividerParameter.ParameterValue == 1 ? 2 : clockDividerParameter.ParameterValue == 3 ? 4 : 8;
            fadcParameter.ParameterValue = clockInParameter.ParameterValue / clkDivRation;
            decimal decimation = (decimal)Math.Pow(2, chipDecimationParameter.ParameterValue);
            
            // Fout is Fs over 2 to the decimation exponent; 1.5e9 with exponent 2 gives 375e6.
            foutParameter.ParameterValue = fadcParameter.ParameterValue / decimation;

            string[] c2EnableIds = $"ddc_0_c2r_en,ddc_1_c2r_en,ddc_2_c2r_en,ddc_3_c2r_en".Split(',');
            // Matches on the underlying parameter UniqueId and keeps only visible entries, so it
            // depends on the hiding done in ParameterDataChanged.
            var c2EnableParameters = wizardParameters
                .Where(p => !p.IsHidden && c2EnableIds.Contains(p.ParameterViewModel.Parameter.UniqueId))
                .Select(p => p.ParameterViewModel as DeviceParameterViewModel<int>)
                .ToArray();                        
            // True only when at least one c2r_en is visible and every visible one is 1.
            bool enableVovRmsMeter = c2EnableParameters.Any() && c2EnableParameters.All(p => p.ParameterValue == 1);
           
            // With DDCs active, I-only is 1 exactly when every visible DDC has c2r enabled; with
            // none, it is set further down.
            if (ddcNumber > 0)
                chipIOnlyParameter.ParameterValue = enableVovRmsMeter && ddcNumber > 0 ? 1 : 0;

            for (int ddc = 0; ddc < ddcNumber; ddc++)
            {
                var bandwidthParam = wizardParameters.First(x => x.Id == $"ddc_{ddc}_bandwidth").ParameterViewModel
                    as DeviceParameterViewModel<decimal>;
                var c2RealEnParam = wizardParameters.First(x => x.Id == $"ddc_{ddc}_c2r_en").ParameterViewModel
                    as DeviceParameterViewModel<int>;

                if (bandwidthParam != null && c2RealEnParam != null)
                {
                    // Bandwidth is Fs over 2 to the DDC exponent, times 0.77 when c2r is off or
                    // 0.385 when on. Fs 1.5e9, dec_sel 1, c2r 0 gives exponent 3, 187.5e6, times
                    // 0.77 is 144.375e6.
                    bandwidthParam.ParameterValue = fadcParameter.ParameterValue / (decimal)Math.Pow(2, DdcDecimationExponent(ddc)) *
                                                   (c2RealEnParam.ParameterValue == 0 ? 0.77M : 0.385M);
                }
            }

            // Hidden first; one of the branches below decides its final state.
            wizardParameters.First(x=>x.Id == "jtx_quick_cfg_M_FullBW").IsHidden = true;

            // A channel counts as enabled unless its hardware power mode is 3.
            bool enableChannel0 = adcChannelPowerModeParameter.GetData(0, DeviceDataLevel.Hardware) != 3;
            bool enableChannel1 = adcChannelPowerModeParameter.GetData(1, DeviceDataLevel.Hardware) != 3;
            int jesdM = 0;

            if (ddcNumber == 0)
            {
                wizardParameters.First(x => x.Id == "jtx_quick_cfg_M_FullBW").IsHidden = false;
                wizardParameters.First(x => x.Id == "jtx_quick_cfg_M").IsHidden = true;
                // Without DDCs, M is read straight from the full-bandwidth parameter instead of
                // counted.
                jesdM = jtxQuickCfgMFullBWparameter.ParameterValue;
            }
            else
            {
                wizardParameters.First(x => x.Id == "jtx_quick_cfg_M_FullBW").IsHidden = true;
                wizardParameters.First(x => x.Id == "jtx_quick_cfg_M").IsHidden = false;

                for (int ddc = 0; ddc < ddcNumber; ddc++)
                {
                    int c2r_en = (wizardParameters.First(x => x.Id == $"ddc_{ddc}_c2r_en").ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue;
                    int I = (wizardParameters.First(x => x.Id == $"ddc_{ddc}_i_sel").ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue;
                    int Q = (wizardParameters.First(x => x.Id == $"ddc_{ddc}_q_sel").ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue;

                    if ((enableChannel0 && (I == 0 || Q == 0)) || (enableChannel1 && (I == 1 || Q == 1)))
                        jesdM += (c2r_en == 1 ? 1 : 2);
                }
            }
            // Maps M to its code: up to 1 gives 0, 2 gives 1, 3 or 4 give 2, anything larger gives
            // 3; M 4 gives code 2.
            jtxQuickCfgMparameter.ParameterValue = jesdM <= 1 ? 0 : (jesdM <= 2 ? 1 : (jesdM <= 4 ? 2 : 3));

            if (ddcNumber == 0)
                chipIOnlyParameter.ParameterValue = ddcNumber == 0 && (jesdM == 1) ? 1 : 0;
            
            // Divisor is 2 to the L code; N' code 7 selects 8, any other 16.
            decimal jesdFparam = (decimal)Math.Pow(2, jtxQuickCfgLparameter.ParameterValue);
            decimal jesdS20 = jtxNprimeParameter.ParameterValue == 7 ? 8 : 16;
            // M 4, factor 16, Fout 375e6 and L code 2 give 4 times 16 times 1.25 times 375e6 over
            // 4, a lane rate of 7.5e9.
            laneLineRateParameter.ParameterValue = (jesdM * jesdS20) * 1.25M * foutParameter.ParameterValue / jesdFparam;
            // One twentieth of the lane rate; 7.5e9 gives 375e6.
            refClockParameter.ParameterValue = laneLineRateParameter.ParameterValue / 20;
        }

        // Number of DDCs 
        private int NumberOfDdcs()
        {
            // Mode 3 yields four DDCs, not three; modes 7, 8 and any unlisted value fall to the
            // default of zero.
            switch (chipAppModeParameter.ParameterValue)
            {
                case 0:
                    return 0;                    
                case 1:

                    return 1;
                case 2:

                    return 2;
                case 3:
                    return 4;
                default:
                    return 0;
            }
        }

        // Decimation exponent of a DDC
        private int DdcDecimationExponent(int Ddc)
        {
            var decParameter = wizardParameters.First(x => x.Id == $"ddc_{Ddc}_dec_sel").ParameterViewModel as DeviceParameterViewModel<int>;
            var c2RealEnParam = wizardParameters.First(x => x.Id == $"ddc_{Ddc}_c2r_en").ParameterViewModel as DeviceParameterViewModel<int>;

            // dec_sel 3 contributes 0 and other values dec_sel plus 1, with 1 more when c2r is
            // off. dec_sel 0 with c2r 0 gives 2; dec_sel 3 with c2r 1 gives 0.
            return (decParameter.ParameterValue == 3 ? 0 : decParameter.ParameterValue + 1) + (c2RealEnParam.ParameterValue == 0 ? 1 : 0);
        }

    }
    #endregion
}
