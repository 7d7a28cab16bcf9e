/*
 * Drives a setup wizard for a board with two pairs: it reads clock, DDC, JESD204B and lane
 * settings from the wizard's view models, works out the values that depend on them and any
 * warnings while the user edits, and on finish writes each pair's settings to the board's chip
 * parameters. Initialize must run first. It binds the per-pair arrays (index 0 for pair AB, 1 for
 * pair CD) to the wizard step parameters and does a first calculation. ParameterDataChanged
 * recomputes decimation, DDC visibility, derived rates and warnings after each edit through
 * CalculateValues. ExecuteWizardAction then handles one pair at a time: it selects the pair,
 * copies its values into chip parameters, sets the line-rate range and runs the ApplySettings
 * sequence.
 */
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Board.AD6684
{
    public class InitializationWizardController : IWizardController
    {
        /// <summary>
        /// Each per-pair array has MaxPairCount slots, with index 0 for pair AB and index 1 for
        /// pair CD, and is filled in Initialize.
        /// </summary>
        private DeviceParameterViewModel<int>[] chipDecimationParameter = new DeviceParameterViewModel<int>[MaxPairCount];
        private DeviceParameterViewModel<int>[] chipAppModeParameter = new DeviceParameterViewModel<int>[MaxPairCount];
        private IPagedDeviceParameter<int>[] adcChannelPowerModeParameter = new IPagedDeviceParameter<int>[MaxPairCount];
        private DeviceParameterViewModel<decimal>[] laneRate = new DeviceParameterViewModel<decimal>[MaxPairCount];
        private DeviceParameterViewModel<decimal>[] refClockParameter = new DeviceParameterViewModel<decimal>[MaxPairCount];
        private DeviceParameterViewModel<decimal>[] foutParameter = new DeviceParameterViewModel<decimal>[MaxPairCount];
        private DeviceParameterViewModel<int>[] jtxQuickCfgMparameter = new DeviceParameterViewModel<int>[MaxPairCount];
        private DeviceParameterViewModel<int>[] jtxQuickCfgLparameter = new DeviceParameterViewModel<int>[MaxPairCount];
        private DeviceParameterViewModel<int>[] jtxQuickCfgFparameter = new DeviceParameterViewModel<int>[MaxPairCount];
        private DeviceParameterViewModel<int>[] jtxNprimeParameter = new DeviceParameterViewModel<int>[MaxPairCount];
        private DeviceParameterViewModel<int>[] chipIOnlyParameter = new DeviceParameterViewModel<int>[MaxPairCount];
        /// <summary>
        /// Holds the chip's MaxRate value once CalculateValues has read it. -1 means not read yet,
        /// and it stays -1 when no such parameter exists, so the lookup repeats on every
        /// calculation.
        /// </summary>
        private decimal maxRate = -1;

        /// <summary>
        /// Two lookups, one per pair, from a parameter's BaseId to its wizard parameter, built in
        /// Initialize.
        /// </summary>
        private Dictionary<string, WizardStepParameterViewModel>[] wizardParameters;

        private DeviceParameterViewModel<decimal> clockInParameter,
        fadcParameter;
        private DeviceParameterViewModel<int> clockDividerParameter;

        private ValidationMessageProvider messageProvider;
        private ValidationMessage errorMessageLmfnpAb, errorMessageLmfnpCd, outOfJESD204BRangeInfoAb, outOfJESD204BRangeInfoCd;
        /// <summary>
        /// Set while ParameterDataChanged runs CalculateValues, so a change raised by that method's
        /// own writes does not start a nested recalculation.
        /// </summary>
        bool calculating;

        private static readonly int MaxPairCount = 2;
        private static readonly int TotalNumDDCs = 2;

        /// <summary>
        /// Allowed combinations, each row in the order L, M, F, NP as raw parameter values.
        /// ValidateLMFNP matches a row only as a whole.
        /// </summary>
        private static readonly List<int[]> ValidLMFNP = new List<int[]>() {
                                                    new[]{0, 0, 1, 15 },
                                                    new[]{1, 0, 0, 15 },
                                                    new[]{1, 0, 1, 15 },
                                                    new[]{0, 1, 2, 15 },
                                                    new[]{1, 1, 1, 15 },
                                                    new[]{0, 2, 4, 15 },
                                                    new[]{1, 2, 2, 15 },
                                                    new[]{0, 0, 0, 7 },
                                                    new[]{0, 0, 1, 7 },
                                                    new[]{1, 0, 0, 7 },
                                                    new[]{1, 0, 1, 7 },
                                                    new[]{1, 0, 2, 7 },
                                                    new[]{0, 1, 1, 7 },
                                                    new[]{1, 1, 0, 7 },
                                                    new[]{1, 1, 1, 7 }};

        public void Initialize(WizardViewModel wizard)
        {

            // Modes and filters require messages to be sent to the Validation list
            messageProvider = wizard.Validation;
            // All four messages are warnings. AddMessage and RemoveMessage show and hide these
            // same instances, so each is created only once, here.
            errorMessageLmfnpAb = new ValidationMessage("Invalid combination of L, M, F, and NP parameter values for Pair AB", this,
                "InvalidParameterValueCombination", new ValidationResult(ValidationMessageType.Warning,
                                         ValidationMessageCode.ValueInvalid, "Invalid combination of L, M, F, and NP parameter values for Pair AB"));

            errorMessageLmfnpCd = new ValidationMessage("Invalid combination of L, M, F, and NP parameter values for Pair CD", this,
                "InvalidParameterValueCombination", new ValidationResult(ValidationMessageType.Warning,
                                         ValidationMessageCode.ValueInvalid, "Invalid combination of L, M, F, and NP parameter values for Pair CD"));

            outOfJESD204BRangeInfoAb = new ValidationMessage("Out of the JESD204B range for Pair AB", this,
                "Lane Line Rate",
                new ValidationResult(ValidationMessageType.Warning,
                    ValidationMessageCode.ValueInvalid,
                    "Out of the JESD204B range for Pair AB"));

            outOfJESD204BRangeInfoCd = new ValidationMessage("Out of the JESD204B range for Pair CD", this,
                "Lane Line Rate",
                new ValidationResult(ValidationMessageType.Warning,
                    ValidationMessageCode.ValueInvalid,
                    "Out of the JESD204B range for Pair CD"));

            // Steps 2 to 4 hold pair AB parameters and steps 5 to 7 hold pair CD parameters, keyed by their ids
            // without the virtual prefix (BaseId). Ids must be unique within each group or ToDictionary throws.
            wizardParameters = new[]
            {
                wizard.Steps.Skip(1).Take(3).SelectMany(s => s.Parameters).ToDictionary(p => p.Parameter.BaseId()),
                wizard.Steps.Skip(4).Take(3).SelectMany(s => s.Parameters).ToDictionary(p => p.Parameter.BaseId())
            };

            // The clock input is taken as the first parameter of the first step, while the divider
            // and Fs are found by id in that same step.
            clockInParameter = (DeviceParameterViewModel<decimal>)wizard.Steps.First().Parameters.First().ParameterViewModel;
            clockDividerParameter = (DeviceParameterViewModel<int>)wizard.Steps.First().Parameters.First(p => p.Id == "ClkDivBuffer").ParameterViewModel;
            fadcParameter = (DeviceParameterViewModel<decimal>)wizard.Steps.First().Parameters.First(p => p.Id == "Fs").ParameterViewModel;
            for (var i = 0; i < MaxPairCount; i++)
            {

                // Wizard init part
                chipDecimationParameter[i] = (DeviceParameterViewModel<int>)wizardParameters[i]["chip_dec_ratio_" + i].ParameterViewModel;
                chipAppModeParameter[i] = wizardParameters[i]["chip_app_mode_" + i].ParameterViewModel as DeviceParameterViewModel<int>;
                foutParameter[i] = (DeviceParameterViewModel<decimal>)wizardParameters[i]["virtual-parameter-Fout_" + i].ParameterViewModel;
                jtxQuickCfgMparameter[i] = (DeviceParameterViewModel<int>)wizardParameters[i]["jtx_quick_cfg_M_" + i].ParameterViewModel;
                jtxQuickCfgLparameter[i] = (DeviceParameterViewModel<int>)wizardParameters[i]["jtx_quick_cfg_L_" + i].ParameterViewModel;
                jtxQuickCfgFparameter[i] = (DeviceParameterViewModel<int>)wizardParameters[i]["jtx_quick_cfg_F_" + i].ParameterViewModel;
                jtxNprimeParameter[i] = (DeviceParameterViewModel<int>)wizardParameters[i]["jtx_np_cfg_" + i].ParameterViewModel;
                laneRate[i] = (DeviceParameterViewModel<decimal>)wizardParameters[i]["virtual-parameter-LaneLineRate_" + i].ParameterViewModel;
                refClockParameter[i] = (DeviceParameterViewModel<decimal>)wizardParameters[i]["virtual-parameter-RefClock_" + i].ParameterViewModel;
                chipIOnlyParameter[i] = (DeviceParameterViewModel<int>)wizardParameters[i]["chip_i_only_" + i].ParameterViewModel;
                var device = wizard.Device as BoardBase;
                // Both pairs receive the first chan_pwr_mode parameter found across the board's
                // chips. CalculateValues reads it as a paged value, page 0 for channel A and page
                // 1 for channel B.
                adcChannelPowerModeParameter[i] = device.Children.OfType<ChipBase>().SelectMany(c => c.Parameters)
                        .FirstOrDefault(p => p.UniqueId == "chan_pwr_mode") as IPagedDeviceParameter<int>;
            }

            // Runs the full update once so decimation, visibility, derived values and warnings
            // match the starting values. The argument is never read, so null is accepted.
            ParameterDataChanged(null);
            for (var i = 0; i < MaxPairCount; i++)
            {
                chipAppModeParameter[i].ParameterValue = (int)ChipAppMode.VariableIf; // this triggers all of the DDC settings
            }
            CalculateValues(); // recalculate Fout
        }

        public void Dispose(WizardViewModel wizard)
        {
        }

        /// <summary>
        /// Every step is accepted; all checks are shown as warnings instead.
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

        /// <summary>
        /// Writes both pairs in turn and reports success. It throws if a chip parameter or the
        /// ApplySettings sequence cannot be found.
        /// </summary>
        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            var device = wizard.Device as BoardBase;
            for (var i = 0; i < MaxPairCount; i++)
            {

                // Pair-level settings plus the four selection parameters of each DDC. Their wizard
                // values are copied into the chip once the pair is selected.
                var paramsToDefer = new List<DeviceParameterViewModel>()
                                {
                                    chipAppModeParameter[i],
                                    chipDecimationParameter[i],
                                    chipIOnlyParameter[i],
                                    jtxQuickCfgMparameter[i],
                                    jtxQuickCfgLparameter[i],
                                    jtxQuickCfgFparameter[i],
                                    jtxNprimeParameter[i]
                                };

                for (var j = 0; j < TotalNumDDCs; j++)
                {
                    paramsToDefer.Add(wizardParameters[i]["ddc_{0}_i_sel_{1}".FormatCurrent(j, i)].ParameterViewModel);
                    paramsToDefer.Add(wizardParameters[i]["ddc_{0}_q_sel_{1}".FormatCurrent(j, i)].ParameterViewModel);
                    paramsToDefer.Add(wizardParameters[i]["ddc_{0}_c2r_en_{1}".FormatCurrent(j, i)].ParameterViewModel);
                    paramsToDefer.Add(wizardParameters[i]["ddc_{0}_dec_sel_{1}".FormatCurrent(j, i)].ParameterViewModel);
                }

                // Selects the pair before any write, so this pair's values are written while that
                // selection is in effect.
                SetPair(device, i);
                // Each view model is matched to the chip parameter whose UniqueId equals the view
                // model's parameter Name. If no match of the right type exists, the target is null
                // and the assignment throws.
                foreach (var param in paramsToDefer.OfType<DeviceParameterViewModel<int>>())
                {
                    var newValue = param.ParameterValue;
                    (device.Children.OfType<ChipBase>().SelectMany(c => c.Parameters)
                        .FirstOrDefault(p => p.UniqueId == param.Parameter.Name) as IDeviceParameter<int>).Data = newValue;
                }
                // A second pass for decimal view models, since the list holds both kinds.
                foreach (var param in paramsToDefer.OfType<DeviceParameterViewModel<decimal>>())
                {
                    var newValue = param.ParameterValue;
                    (device.Children.OfType<ChipBase>().SelectMany(c => c.Parameters)
                        .FirstOrDefault(p => p.UniqueId == param.Parameter.Name) as IDeviceParameter<decimal>).Data = newValue;
                }
                // Uses the lane rate that CalculateValues last derived for this pair.
                SetJESD204BRateRange(device, i);

                // Apply settings element part
                RunSequence("ApplySettings", device);
            }
            // Done once, after both pairs have been applied.
            clockInParameter.CommitDeferredWrite();
            return true;
        }

        /// <summary>
        /// Called after each edit. It handles both pairs with the same steps, so the changed
        /// parameter itself is not needed.
        /// </summary>
        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {

            for (var i = 0; i < MaxPairCount; i++)
            {
                var numDdcs = NumberOfDdcs(i);
                // With no DDCs the chip decimation is set to bypass. Otherwise it follows the DDC
                // that decimates least: exponents 3 and 2 give 2.
                if (numDdcs == 0)
                {
                    chipDecimationParameter[i].ParameterValue = (int)ChipDecimationSetting.Bypass;
                }
                else
                {
                    var minDecExp = int.MaxValue;
                    for (var j = 0; j < numDdcs; j++)
                    {
                        minDecExp = Math.Min(minDecExp, DdcDecimationExponent(j, i));
                    }
                    chipDecimationParameter[i].ParameterValue = minDecExp;
                }
                // Hides the fields of DDCs the app mode does not use. With one DDC, only DDC 1's
                // five fields are hidden.
                for (var j = 0; j < TotalNumDDCs; j++)
                {
                    wizardParameters[i]["ddc_{0}_i_sel_{1}".FormatCurrent(j, i)].IsHidden = j >= numDdcs;
                    wizardParameters[i]["ddc_{0}_q_sel_{1}".FormatCurrent(j, i)].IsHidden = j >= numDdcs;
                    wizardParameters[i]["ddc_{0}_c2r_en_{1}".FormatCurrent(j, i)].IsHidden = j >= numDdcs;
                    wizardParameters[i]["ddc_{0}_dec_sel_{1}".FormatCurrent(j, i)].IsHidden = j >= numDdcs;
                    wizardParameters[i]["virtual-parameter-ddc_{0}_bandwidth_{1}".FormatCurrent(j, i)].IsHidden = j >= numDdcs;
                }

                // CalculateValues recomputes both pairs each time, so inside this loop it runs
                // once per pair unless a recalculation is already in progress.
                if (!calculating)
                {
                    calculating = true;
                    CalculateValues();
                    calculating = false;
                }

                // A rate above 12.5e9 and up to 15e9 raises the out-of-range warning. Any other
                // rate, including one above 15e9, clears it.
                if (laneRate[i].ParameterValue > 12.5M * 1e9M && laneRate[i].ParameterValue <= 15.0M * 1e9M)
                {
                    AddMessage(i == 0 ? outOfJESD204BRangeInfoAb : outOfJESD204BRangeInfoCd);
                }
                else
                {
                    RemoveMessage(i == 0 ? outOfJESD204BRangeInfoAb : outOfJESD204BRangeInfoCd);
                }

                // Checked last, because CalculateValues may just have changed M.
                ValidateLMFNP(i);
            }
        }

        /// <summary>
        /// Pair 0 writes 1 to spi_ab_cmd_en and 0 to spi_cd_cmd_en. Pair 1 writes 0 and 1.
        /// </summary>
        private static void SetPair(BoardBase device, int pairIndex)
        {
            var spiSelDigital = device?.Children.OfType<ChipBase>().SelectMany(c => c.Parameters)
                .FirstOrDefault(p => p.UniqueId == "spi_ab_cmd_en") as IDeviceParameter<int>;
            var enableDigitalSpiComms = device?.Children.OfType<ChipBase>().SelectMany(c => c.Parameters)
                .FirstOrDefault(p => p.UniqueId == "spi_cd_cmd_en") as IDeviceParameter<int>;
            spiSelDigital.Data = pairIndex == 1 ? 0 : 1;
            enableDigitalSpiComms.Data = pairIndex;
        }

        /// <summary>
        /// Removes the message only if it is shown, so repeated calls are harmless.
        /// </summary>
        private void RemoveMessage(ValidationMessage msg)
        {
            if (messageProvider.ValidationMessages.Contains(msg))
            {
                messageProvider.RemoveMessage(msg);
            }
        }

        /// <summary>
        /// Adds the message only if it is absent, so it never appears twice.
        /// </summary>
        private void AddMessage(ValidationMessage msg)
        {
            if (!messageProvider.ValidationMessages.Contains(msg))
            {
                messageProvider.AddMessage(msg);
            }
        }

        /// <summary>
        /// Maps the pair's lane rate to a jtx_low_line_rate code. First throws
        /// InvalidOperationException if no chip has that parameter.
        /// </summary>
        private void SetJESD204BRateRange(BoardBase device, int pairIndex)
        {
            const decimal MIN_RANGE0 = 6.25M;
            const decimal MAX_RANGE0 = 12.5M;
            const decimal MIN_RANGE1 = 3.125M;
            const decimal MAX_RANGE1 = 6.25M;
            const decimal MIN_RANGE2 = 1.5625M;
            const decimal MAX_RANGE2 = 3.125M;

            const int RANGE0 = 0;
            const int RANGE1 = 1;
            const int RANGE2 = 5;

            var lowLinerate = device?.Children.OfType<ChipBase>().SelectMany(c => c.Parameters)
                .First(p => p.UniqueId == "jtx_low_line_rate") as IDeviceParameter<int>;

            // Each band excludes its lower bound and includes its upper bound, so at most one
            // branch applies. For example, 10e9 gives 0, exactly 6.25e9 gives 1, and a rate
            // outside 1.5625e9 to 12.5e9 leaves the chip value unchanged.
            if (MIN_RANGE0 * 1e9M < laneRate[pairIndex].ParameterValue && laneRate[pairIndex].ParameterValue <= MAX_RANGE0 * 1e9M)
            {
                lowLinerate.Data = RANGE0;
            }
            if (MIN_RANGE1 * 1e9M < laneRate[pairIndex].ParameterValue && laneRate[pairIndex].ParameterValue <= MAX_RANGE1 * 1e9M)
            {
                lowLinerate.Data = RANGE1;
            }
            if (MIN_RANGE2 * 1e9M < laneRate[pairIndex].ParameterValue && laneRate[pairIndex].ParameterValue <= MAX_RANGE2 * 1e9M)
            {
                lowLinerate.Data = RANGE2;
            }
        }

        /// <summary>
        /// Builds the pair's current values as {L, M, F, NP} and shows or clears that pair's
        /// warning depending on whether a table row matches.
        /// </summary>
        private void ValidateLMFNP(int pairIndex)
        {
            if (ValidLMFNP.Contains(new[] { jtxQuickCfgLparameter[pairIndex].ParameterValue, jtxQuickCfgMparameter[pairIndex].ParameterValue, jtxQuickCfgFparameter[pairIndex].ParameterValue, jtxNprimeParameter[pairIndex].ParameterValue }
            , new ArrayComparer()))
            {
                messageProvider.RemoveMessage(pairIndex == 0 ? errorMessageLmfnpAb : errorMessageLmfnpCd);
            }
            else
            {
                AddMessage(pairIndex == 0 ? errorMessageLmfnpAb : errorMessageLmfnpCd);
            }
        }

        /// <summary>
        /// Compares arrays by their contents in order, so a freshly built array can match a table
        /// row. Enumerable.Contains with this comparer calls Equals on each row.
        /// </summary>
        private class ArrayComparer : IEqualityComparer<int[]>
        {
            public bool Equals(int[] x, int[] y)
            {
                return x.SequenceEqual(y);
            }

            public int GetHashCode(int[] obj)
            {
                return obj.GetHashCode();
            }
        }

        /// <summary>
        /// Runs the first sequence on the board's chips whose SequenceId text equals the name. If
        /// none matches it throws ArgumentException, which stops ExecuteWizardAction before any
        /// later pair.
        /// </summary>
        private void RunSequence(string sequenceName, BoardBase device)
        {
            var sequenceToExecute = device.Children.OfType<ChipBase>().SelectMany(c => c.Sequences).
                                    FirstOrDefault(p => p.SequenceId.ToString() == sequenceName);
            if (sequenceToExecute != null)
            {
                sequenceToExecute.Command.Execute(null);
            }
            else
            {
                throw new ArgumentException("Cannot find sequence named \"{0}\" in any devices on this board.".FormatCurrent(sequenceName));
            }
        }

        /// <summary>
        /// Recomputes Fs, Fout, I-only, DDC bandwidths, M, lane rate and reference clock for both
        /// pairs from the current wizard values.
        /// </summary>
        private void CalculateValues()
        {
            for (var i = 0; i < MaxPairCount; i++)
            {
                var numDdcs = NumberOfDdcs(i);
                // Looks up MaxRate on the first child chip named AD6684 (ignoring case) under the
                // parent device of the pair's app-mode parameter.
                if (maxRate == -1)
                {
                    var parentDevice = ((object)chipAppModeParameter[i].ParentDevice) as ObjectNode<EvalSubsystem, IObjectNode>;
                    var chip = (parentDevice?.Children.OfType<ChipBase>().FirstOrDefault(x => StringExtensions.EqualsOrdinal(x.Name, "AD6684", true)));
                    var param = (chip?.Parameters.FirstOrDefault(x => x.Name == "MaxRate")) as DeviceParameterBase<decimal>;
                    maxRate = param == null ? -1 : param.Data;
                }

                // Div_1, Div_2 and Div_4 give 1, 2 and 4, and any other setting gives 8. A 2e9
                // clock with Div_2 gives Fs 1e9. Fs is shared, so both pairs compute the same
                // value.
                var divider = clockDividerParameter.ParameterValue == (int)ClkDivSetting.Div_1
                    ? 1
                    : clockDividerParameter.ParameterValue == (int)ClkDivSetting.Div_2
                        ? 2
                        : clockDividerParameter.ParameterValue == (int)ClkDivSetting.Div_4
                            ? 4
                            : 8;
                fadcParameter.ParameterValue = clockInParameter.ParameterValue / divider;

                // The chip decimation value is used as a power of two: a value of 2 gives ratio 4,
                // so Fs 1e9 gives Fout 250e6.
                var decimationRatio = (decimal)Math.Pow(2.0d, chipDecimationParameter[i].ParameterValue);
                foutParameter[i].ParameterValue = fadcParameter.ParameterValue / decimationRatio;
                // I-only is set to 1 only when at least one visible parameter with one of these
                // ids exists and every such parameter is Enabled; otherwise it is 0.
                var names = "virtual-parameter-ddc_0_c2r_en,virtual-parameter-ddc_1_c2r_en".Split(',');
                var cTwoEnableIds = names.Select(name => name + "_" + i);
                var cTwoEnableParams =
                    wizardParameters[i].Where(p => !p.Value.IsHidden && cTwoEnableIds.Contains(p.Value.ParameterViewModel.Parameter.UniqueId))
                        .Select(p => p.Value.ParameterViewModel).OfType<DeviceParameterViewModel<int>>().ToArray();
                var bothComplex = cTwoEnableParams.Any() && cTwoEnableParams.All(p => p.ParameterValue == (int)C2REnableSetting.Enabled);
                chipIOnlyParameter[i].ParameterValue = bothComplex ? 1 : 0;
                // Bandwidth is Fs divided by 2^exponent, scaled by 0.77 when C2R is disabled and
                // by 0.4 otherwise. For example, Fs 1e9 with exponent 3 and C2R disabled gives 1e9
                // / 8 * 0.77 = 96.25e6.
                for (var ddcIdx = 0; ddcIdx < numDdcs; ddcIdx++)
                {
                    var bandwidthParam = ((DeviceParameterViewModel<decimal>)wizardParameters[i]["virtual-parameter-ddc_{0}_bandwidth_{1}".FormatCurrent(ddcIdx, i)].ParameterViewModel);
                    var c2rParam = ((DeviceParameterViewModel<int>)wizardParameters[i]["ddc_{0}_c2r_en_{1}".FormatCurrent(ddcIdx, i)].ParameterViewModel);
                    if (bandwidthParam != null && c2rParam != null)
                    {
                        bandwidthParam.ParameterValue = fadcParameter.ParameterValue /
                                                        (decimal)Math.Pow(2.0d, DdcDecimationExponent(ddcIdx, i)) *
                                                        (c2rParam.ParameterValue == (int)C2REnableSetting.Disabled
                                                            ? 0.77M
                                                            : 0.4M);
                    }
                }

                // A channel counts as powered unless its cached power mode is Standby.
                var aPowerModeValue = adcChannelPowerModeParameter[i].GetData(0, DeviceDataLevel.Cache) != (int)ChanPowerModeSetting.Standby;
                var bPowerModeValue = adcChannelPowerModeParameter[i].GetData(1, DeviceDataLevel.Cache) != (int)ChanPowerModeSetting.Standby;
                var jesdChannels = 0;
                if (numDdcs == 0)
                {
                    jesdChannels = (aPowerModeValue ? 1 : 0) + (bPowerModeValue ? 1 : 0);
                }
                else
                {
                    for (var ddcIdx = 0; ddcIdx < numDdcs; ddcIdx++)
                    {
                        var c2rParam = ((DeviceParameterViewModel<int>)wizardParameters[i]["ddc_{0}_c2r_en_{1}".FormatCurrent(ddcIdx, i)].ParameterViewModel).ParameterValue;
                        var ddcI = ((DeviceParameterViewModel<int>)wizardParameters[i]["ddc_{0}_i_sel_{1}".FormatCurrent(ddcIdx, i)].ParameterViewModel).ParameterValue;
                        var ddcQ = ((DeviceParameterViewModel<int>)wizardParameters[i]["ddc_{0}_q_sel_{1}".FormatCurrent(ddcIdx, i)].ParameterViewModel).ParameterValue;
                        if (aPowerModeValue && (ddcI == (int)ChanSelIQ.Ad || ddcQ == (int)ChanSelIQ.Ad)
                            || bPowerModeValue && (ddcI == (int)ChanSelIQ.Bd || ddcQ == (int)ChanSelIQ.Bd))
                        {
                            jesdChannels += (c2rParam == (int)C2REnableSetting.Enabled ? 1 : 2);
                        }
                    }
                }
                // Rounds the count up to the next allowed M: 1, 2, 4 or 8 converters. For example,
                // 3 channels give four converters.
                jtxQuickCfgMparameter[i].ParameterValue = jesdChannels <= 1 ? (int)DataConverters.OneConverter : jesdChannels <= 2 ? (int)DataConverters.TwoConverters : jesdChannels <= 4 ? (int)DataConverters.FourConverters : (int)DataConverters.EightConverters;
                // Lane rate = channels × NP × 1.25 × Fout / 2^L. For example, 2 × 16 × 1.25 ×
                // 500e6 / 2 = 10e9. NP is 8 only for the 8-bit setting and 16 for every other
                // setting.
                var lf = (decimal)Math.Pow(2.0d, jtxQuickCfgLparameter[i].ParameterValue);
                var np = jtxNprimeParameter[i].ParameterValue == (int)BitsPerSample.Eight_8_bits_per_sample ? 8 : 16;
                laneRate[i].ParameterValue = jesdChannels * np * (1 + 1M / 4) * foutParameter[i].ParameterValue / lf;
                // The reference clock is the lane rate divided by 20, so 10e9 gives 500e6.
                refClockParameter[i].ParameterValue = laneRate[i].ParameterValue / 20;
            }
        }

        /// <summary>
        /// SingleA uses one DDC, ComplexA uses two, and every other app mode, including VariableIf,
        /// uses none.
        /// </summary>
        private int NumberOfDdcs(int pairIndex)
        {
            if (chipAppModeParameter[pairIndex].ParameterValue == (int)ChipAppMode.SingleA)
            {
                return 1;
            }

            if (chipAppModeParameter[pairIndex].ParameterValue == (int)ChipAppMode.ComplexA)
            {
                return 2;
            }

            return 0;
        }

        /// <summary>
        /// The exponent is 0 for Div16, otherwise the selection value plus 1, with 1 more when C2R
        /// is disabled. For example, selection 1 with C2R disabled gives 3, which is decimation by
        /// 8.
        /// </summary>
        private int DdcDecimationExponent(int ddc, int pairIndex)
        {
            var decimateSelParam = (DeviceParameterViewModel<int>)wizardParameters[pairIndex]["ddc_{0}_dec_sel_{1}".FormatCurrent(ddc, pairIndex)].ParameterViewModel;
            var c2rEnableParam = (DeviceParameterViewModel<int>)wizardParameters[pairIndex]["ddc_{0}_c2r_en_{1}".FormatCurrent(ddc, pairIndex)].ParameterViewModel;
            return (decimateSelParam.ParameterValue == (int)DecimationSelectSetting.Div16 ? 0 : decimateSelParam.ParameterValue + 1) + (c2rEnableParam.ParameterValue != (int)C2REnableSetting.Disabled ? 0 : 1);
        }
    }
}
