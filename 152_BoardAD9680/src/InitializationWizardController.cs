/*
 * Keeps the AD9680 initialization wizard's derived settings in step with the user's choices, then
 * writes the settings to the device when the wizard action runs. Initialize flattens every step's
 * parameters into one list, binds the typed fields to entries by ID, finds the channel power mode
 * parameter on the board's chips, and runs ParameterDataChanged once. Each later edit goes through
 * ParameterDataChanged, which sets the chip decimation, hides the fields of unused DDCs and reruns
 * CalculateValues under a re-entry flag. CalculateValues derives sample rate, output rate, DDC
 * bandwidths, lane count, the M setting, lane line rate and reference clock. ExecuteWizardAction
 * commits the deferred writes and sets jtx_low_encode from the lane rate.
 */
namespace Board.AD9680
{
    using DortaTor.Csa;
    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Evaluation.Boards;
    using DortaTor.Csa.Evaluation.Chips;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Evaluation.Devices.ViewModels;
    using DortaTor.Csa.Evaluation.Wizard;
    using DortaTor.Csa.Evaluation.Wizard.ViewModels;
    using DortaTor.Csa.Objects;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Controller class for the AD9680_FMC_EBZ Initialization Wizard
    /// </summary>
    public class InitializationWizardController : IWizardController
    {
        /// <summary>
        /// Each field is bound once in Initialize; the as casts leave a field null if the entry's
        /// view model has a different value type, and later reads do not check for that.
        /// </summary>
        private DeviceParameterViewModel<decimal> clockInParameter;
        private DeviceParameterViewModel<int> clockDividerParameter;
        private DeviceParameterViewModel<decimal> fadcParameter;
        private DeviceParameterViewModel<int> chipDecimationParameter;
        private DeviceParameterViewModel<int> chipAppModeParameter;
        /// <summary>
        /// A paged parameter found on the board's chips rather than in the wizard; CalculateValues
        /// reads pages 0 and 1, one per ADC.
        /// </summary>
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
        /// All parameters from all steps in one list, so the ID lookups do not depend on which step
        /// an entry sits in.
        /// </summary>
        private List<WizardStepParameterViewModel> wizardParameters;

        /// <summary>
        /// The value -1 means MaxRate has not been found yet, so the lookup in CalculateValues is
        /// tried again on each pass until it succeeds.
        /// </summary>
        private decimal maxRate = -1;

        /// <summary>
        /// Set only while ParameterDataChanged runs CalculateValues, so a change notice arriving
        /// during that pass does not start a nested pass.
        /// </summary>
        private bool calculating;

        public void Initialize(WizardViewModel wizard)
        {
            this.wizardParameters = wizard.Steps.SelectMany(s => s.Parameters).ToList();

            // First throws InvalidOperationException if an ID is absent, so the wizard definition
            // must contain every ID looked up here.
            this.clockInParameter = this.wizardParameters.First(p => p.Id == "ClockInput").ParameterViewModel as DeviceParameterViewModel<decimal>;
            this.clockDividerParameter = this.wizardParameters.First(p => p.Id == "clkdiv_ratio").ParameterViewModel as DeviceParameterViewModel<int>;
            this.fadcParameter = this.wizardParameters.First(p => p.Id == "Fs").ParameterViewModel as DeviceParameterViewModel<decimal>;
            this.chipDecimationParameter = this.wizardParameters.First(p => p.Id == "chip_dec_ratio").ParameterViewModel as DeviceParameterViewModel<int>;
            this.chipAppModeParameter = this.wizardParameters.First(p => p.Id == "chip_app_mode").ParameterViewModel as DeviceParameterViewModel<int>;
            this.foutParameter = this.wizardParameters.First(p => p.Id == "Fout").ParameterViewModel as DeviceParameterViewModel<decimal>;
            this.jtxQuickCfgMparameter = this.wizardParameters.First(p => p.Id == "jtx_quick_cfg_M").ParameterViewModel as DeviceParameterViewModel<int>;
            this.jtxQuickCfgLparameter = this.wizardParameters.First(p => p.Id == "jtx_quick_cfg_L").ParameterViewModel as DeviceParameterViewModel<int>;
            this.jtxQuickCfgFparameter = this.wizardParameters.First(p => p.Id == "jtx_quick_cfg_F").ParameterViewModel as DeviceParameterViewModel<int>;
            this.jtxNprimeParameter = this.wizardParameters.First(p => p.Id == "jtx_np_cfg").ParameterViewModel as DeviceParameterViewModel<int>;
            this.laneLineRateParameter = this.wizardParameters.First(p => p.Id == "LaneLineRate").ParameterViewModel as DeviceParameterViewModel<decimal>;
            this.refClockParameter = this.wizardParameters.First(p => p.Id == "RefClock").ParameterViewModel as DeviceParameterViewModel<decimal>;
            this.chipIOnlyParameter = this.wizardParameters.First(p => p.Id == "chip_i_only").ParameterViewModel as DeviceParameterViewModel<int>;

            // The wizard's device must be a BoardBase; otherwise board is null and the next line
            // throws.
            var board = wizard.Device as BoardBase;
            // FirstOrDefault yields null when no chip has chan_pwr_mode, and CalculateValues reads
            // this field without a check, so a board chip must provide it.
            this.adcChannelPowerModeParameter = board.Children.OfType<ChipBase>().SelectMany(c => c.Parameters).FirstOrDefault(p => p.UniqueId == "chan_pwr_mode") as IPagedDeviceParameter<int>;

            // The argument is never read, so null is accepted. This call sets decimation and
            // hidden flags before CalculateValues reads IsHidden, and since calculating is false
            // it also runs a first calculation, making the next line a second pass.
            this.ParameterDataChanged(null);
            this.CalculateValues();
        }

        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        public void Dispose(WizardViewModel wizard)
        {
        }
        
        public bool ValidateStep(WizardStepViewModel step)
        {
            // Use this to validate input before performing the wizard Action
            return true;
        }

        /// <summary>
        /// Returning null leaves each step without a custom control.
        /// </summary>
        public object StepControl(WizardStepViewModel step)
        {
            return null;
        }

        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            // Setup device to match wizard settings
            var extraParameters = new List<DeviceParameterViewModel>
            {
                this.clockInParameter,
                this.clockDividerParameter,
                this.fadcParameter,
                this.chipDecimationParameter,
                this.chipAppModeParameter,
                this.foutParameter,
                this.jtxQuickCfgMparameter,
                this.jtxQuickCfgLparameter,
                this.jtxQuickCfgFparameter,
                this.jtxNprimeParameter,
                this.laneLineRateParameter,
                this.refClockParameter,
                this.chipIOnlyParameter
            };

            // Entries for all four DDCs are committed whether hidden or not; the bandwidth entries
            // are not in this list.
            for (var i = 0; i <= 3; i++)
            {
                extraParameters.Add(this.wizardParameters.First(x => x.Id == string.Format("ddc_{0}_i_sel", i)).ParameterViewModel);
                extraParameters.Add(this.wizardParameters.First(x => x.Id == string.Format("ddc_{0}_q_sel", i)).ParameterViewModel);
                extraParameters.Add(this.wizardParameters.First(x => x.Id == string.Format("ddc_{0}_c2r_en", i)).ParameterViewModel);
                extraParameters.Add(this.wizardParameters.First(x => x.Id == string.Format("ddc_{0}_dec_sel", i)).ParameterViewModel);
            }

            // Each listed view model writes its pending value to the device.
            extraParameters.ToList().ForEach(p => p.CommitDeferredWrite());

            var peripheryBoard = wizard.Device as BoardBase;
            // The null-conditional makes this step a no-op when the device is not a board or no
            // chip has jtx_low_encode.
            var jtxLowEncodeParameter = peripheryBoard?.Children.OfType<ChipBase>().SelectMany(c => c.Parameters).FirstOrDefault(p => p.UniqueId == "jtx_low_encode") as IDeviceParameter<int>;
            if (jtxLowEncodeParameter != null)
            {
                // At or above 6.25 GHz the flag is 0, below it is 1; for example 10 GHz gives 0
                // and 5 GHz gives 1.
                jtxLowEncodeParameter.Data = this.laneLineRateParameter.ParameterValue >= 6.25m * 1000 * 1000 * 1000 ? 0 : 1;
            }


            return true;
        }

        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
            var ddcs = this.NumberOfDdcs();

            // With no DDCs the exponent is 0, so the decimation factor in CalculateValues is 2^0 =
            // 1.
            if (ddcs == 0)
            {
                chipDecimationParameter.ParameterValue = 0;
            }
            else
            {
                // The chip decimation is the smallest exponent among active DDCs; for example DDC
                // 0 with dec_sel 0 and c2r off gives 2, DDC 1 with dec_sel 3 and c2r on gives 0,
                // so the result is 0.
                var exponent = int.MaxValue;
                for (int i = 0; i < ddcs; i++)
                {
                    exponent = Math.Min(exponent, this.DdcDecimationExponent(i));
                }

                chipDecimationParameter.ParameterValue = exponent;
            }

            // Hides all five fields of every DDC at or beyond the active count; with two DDCs,
            // DDCs 2 and 3 are hidden.
            for (var i = 0; i <= 3; i++)
            {
                this.wizardParameters.First(x => x.Id == string.Format("ddc_{0}_i_sel", i)).IsHidden = i >= ddcs;
                this.wizardParameters.First(x => x.Id == string.Format("ddc_{0}_q_sel", i)).IsHidden = i >= ddcs;
                this.wizardParameters.First(x => x.Id == string.Format("ddc_{0}_c2r_en", i)).IsHidden = i >= ddcs;
                this.wizardParameters.First(x => x.Id == string.Format("ddc_{0}_dec_sel", i)).IsHidden = i >= ddcs;
                this.wizardParameters.First(x => x.Id == string.Format("ddc_{0}_bandwidth", i)).IsHidden = i >= ddcs;
            }

            if (!this.calculating)
            {

                this.calculating = true;
                this.CalculateValues();
                this.calculating = false;
            }

        }

        private void CalculateValues()
        {
            var ddcs = this.NumberOfDdcs();

            // Get MaxRate from the chip and cache it once found.
            if (this.maxRate == -1)
            {
                var maxRateParameter = (this.chipAppModeParameter.ParentDevice as ObjectNode<EvalSubsystem, IObjectNode>)?
                    .Children
                    .OfType<ChipBase>()
                    .FirstOrDefault(x => x.Name.EqualsOrdinal("AD9680", true))?.Parameters
                    .FirstOrDefault(x => x.Name == "MaxRate") as DeviceParameterBase<decimal>;
                // On failure the cache stays at -1, so the search repeats next time.
                this.maxRate = maxRateParameter != null
                        ? maxRateParameter.Data
                        : -1;
            }

            // Maps divider setting 0 to 1, 1 to 2, 3 to 4, and any other value, including 2, to 8;
            // a clock input of 4000 with setting 1 gives Fs 2000.
            var divider = this.clockDividerParameter.ParameterValue == 0
                ? 1
                : this.clockDividerParameter.ParameterValue == 1 ? 2 : (this.clockDividerParameter.ParameterValue == 3) ? 4 : 8;
            this.fadcParameter.ParameterValue = clockInParameter.ParameterValue / divider;

            // Fout is Fs divided by two to the chip exponent, so Fs 2000 with exponent 2 gives
            // 500.
            var decimation = (decimal)Math.Pow(2, this.chipDecimationParameter.ParameterValue);
            this.foutParameter.ParameterValue = fadcParameter.ParameterValue / decimation;

            var c2EnableIds = new string[] { "ddc_0_c2r_en", "ddc_1_c2r_en", "ddc_2_c2r_en", "ddc_3_c2r_en" };
            // Matches on the device parameter's UniqueId and keeps only visible entries, so hidden
            // DDCs do not affect the result.
            var activeEnables = this.wizardParameters.Where(p => !p.IsHidden && c2EnableIds.Contains(p.ParameterViewModel.Parameter.UniqueId))
                .Select(p => p.ParameterViewModel as DeviceParameterViewModel<int>).ToArray();
            // Needs at least one visible enable, so with no DDCs chip_i_only becomes 0.
            var allC2 = activeEnables.Any() && activeEnables.All(p => p.ParameterValue == 1);

            this.chipIOnlyParameter.ParameterValue = allC2 ? 1 : 0;
            for (var i = 0; i < ddcs; i++)
            {
                var wizardParam = this.wizardParameters.First(x => x.Id == string.Format("ddc_{0}_bandwidth", i)).ParameterViewModel as DeviceParameterViewModel<decimal>;
                var viewModel = this.wizardParameters.First(x => x.Id == string.Format("ddc_{0}_c2r_en", i)).ParameterViewModel as DeviceParameterViewModel<int>;
                if (wizardParam != null && viewModel != null)
                {
                    // Bandwidth is Fs over two to the DDC's own exponent, times 0.77 with c2r off
                    // or 0.385 with it on; Fs 1000 with exponent 2 and c2r off gives 250 × 0.77 =
                    // 192.5.
                    wizardParam.ParameterValue = (this.fadcParameter.ParameterValue / (decimal)Math.Pow(2, this.DdcDecimationExponent(i))) * (viewModel.ParameterValue == 0 ? .77m : .385m);
                }
            }


            // Reads the cached value per ADC page without a fresh device read.
            var adc0Mode = this.adcChannelPowerModeParameter.GetData(0, DeviceDataLevel.ReadCache);
            var adc1Mode = this.adcChannelPowerModeParameter.GetData(1, DeviceDataLevel.ReadCache);

            // An ADC counts toward lanes when its power mode is anything other than 3.
            var adc0Shutdown = adc0Mode != 3;
            var adc1Shutdown = adc1Mode != 3;

            var laneCount = 0;
            if (ddcs == 0)
            {
                // With no DDCs, each counting ADC adds one lane, giving 0 to 2.
                laneCount = (adc0Shutdown ? 1 : 0) + (adc1Shutdown ? 1 : 0);
            }
            else
            {
                for (int i = 0; i < ddcs; i++)
                {
                   

                    var ddc_c2 = (this.wizardParameters.First(x => x.Id == string.Format("ddc_{0}_c2r_en", i)).ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue;
                    var ddc_i = (this.wizardParameters.First(x => x.Id == string.Format("ddc_{0}_i_sel", i)).ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue;
                    var ddc_q = (this.wizardParameters.First(x => x.Id == string.Format("ddc_{0}_q_sel", i)).ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue;

                    if ((adc0Shutdown && ((ddc_i == 0) || (ddc_q == 0))) || (adc1Shutdown && ((ddc_i == 1) || (ddc_q == 1))))
                    {
                        laneCount += ddc_c2 == 1 ? 1 : 2;
                    }
                }
            }

            // Lane counts 0 to 1 map to 0, 2 to 1, 3 to 4 to 2, and above 4 to 3.
            this.jtxQuickCfgMparameter.ParameterValue = laneCount <= 1 ? 0 : laneCount <= 2 ? 1 : (laneCount <= 4) ? 2 : 3;

            // L is two to the L setting; N' is 8 when the N' setting is 7 and 16 for any other
            // value.
            var l = (decimal)Math.Pow(2, this.jtxQuickCfgLparameter.ParameterValue);
            var np = (decimal)this.jtxNprimeParameter.ParameterValue == 7 ? 8 : 16;
            // Lane rate = lanes × N' × 10/8 encoding ÷ lanes-per-link, with 1.25 folding the 10/8
            // into a single factor. For example, 2 lanes, N'=16, Fout 500 MHz, L=2^1 gives
            // 2×16×1.25×500e6/2 = 10 GHz; a zero lane count gives zero.
            laneLineRateParameter.ParameterValue = (laneCount * np) * 1.25m * this.foutParameter.ParameterValue / l;
            // A 10 GHz lane rate gives a 500 MHz reference clock.
            this.refClockParameter.ParameterValue = laneLineRateParameter.ParameterValue / 20;
        }

        private int NumberOfDdcs()
        {
            // Setting 3 and any unlisted value both give four DDCs.
            switch (chipAppModeParameter.ParameterValue)
            {
                case 0:
                    return 0;
                case 1:
                    return 1;
                case 2:
                    return 2;
                case 3:
                default:
                    return 4;
            }
        }

        /// <summary>
        /// The DDC's dec_sel maps 3 to 0 and n to n+1, and c2r off adds 1; for example dec_sel 1
        /// with c2r off gives 2 + 1 = 3, a factor of 8.
        /// </summary>
        private int DdcDecimationExponent(int Ddc)
        {
            var ddc = this.wizardParameters.First(x => x.Id == string.Format("ddc_{0}_dec_sel", Ddc)).ParameterViewModel as DeviceParameterViewModel<int>;
            var c2 = this.wizardParameters.First(x => x.Id == string.Format("ddc_{0}_c2r_en", Ddc)).ParameterViewModel as DeviceParameterViewModel<int>;

            int x = ddc.ParameterValue == 3 ? 0 : ddc.ParameterValue + 1;
            int y = c2.ParameterValue == 0 ? 1 : 0;
            return x + y;
        }
    }
}
