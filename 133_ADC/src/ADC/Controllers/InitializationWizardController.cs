/*
 * Derives the dependent clock, decimation, DDC and JESD204B settings of an ADC initialization
 * wizard from the values the user edits, and pushes them back to the chip on the final action.
 * Initialize finds the wizard's parameter view models, builds one DdcViewController per DDC, then
 * runs the first calculation. Each later edit enters ParameterDataChanged, which may reload the
 * wizard from chip registers or recompute the M views, and then always runs CalculateValues. A
 * shared re-entrancy flag blocks nested calls while values are being rewritten.
 * ExecuteWizardAction commits the deferred writes, sets the chip's line-rate band and warns about
 * mixed DDC decimation bases.
 */
using DortaTor.Csa;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Validation.ViewModels;
using ADC.Helpers;
using Chip.AD9695;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace ADC.Controllers
{
    /// <summary>
    /// Each field below is filled by InitializeParameters, so every method other than Initialize
    /// relies on Initialize having run first.
    /// </summary>
    public class InitializationWizardController : IWizardController
    {
        private const string VirtualParameterPrefix = "virtual-parameter-";

        /// <summary>
        /// Casts the shared capture-chip singleton on every access, so it throws if the singleton
        /// is not an AD9695CaptureChip.
        /// </summary>
        private AD9695CaptureChip CaptureChip => (AD9695CaptureChip)StandardCaptureChipEx.Instance;

        private List<WizardStepParameterViewModel> wizardParameters;
        /// <summary>
        /// Created once with the controller and filled by Initialize with one controller per DDC;
        /// list positions match DDC numbers.
        /// </summary>
        private List<DdcViewController> ddcViewControllers = new List<DdcViewController>();

        private DeviceParameterViewModel<Decimal> clockInParameter;
        private DeviceParameterViewModel<Int32> clockDividerParameter;

        private DeviceParameterViewModel<Decimal> fadcParameter;
        private DeviceParameterViewModel<Int32> chipDecimationParameter;

        private DeviceParameterViewModel<int> chipAppModeParameter;
        /// <summary>
        /// Assigned only when the wizard has a device; the `as` cast leaves it null if
        /// "chan_pwr_mode" is of another type.
        /// </summary>
        private IPagedDeviceParameter<int> adcChannelPowerModeParameter;

        // JESD parameters
        private DeviceParameterViewModel<Decimal> laneLineRateParameter;
        private DeviceParameterViewModel<Decimal> refClockParameter;
        private DeviceParameterViewModel<Decimal> foutParameter;
        private DeviceParameterViewModel<Int32> jtxLParameter;
        private DeviceParameterViewModel<byte> jtxSParameter;
        private DeviceParameterViewModel<byte> jtxHDParameter;
        private DeviceParameterViewModel<Int32> jtxFparameter;
        private DeviceParameterViewModel<Int32> jtxNprimeParameter;
        private DeviceParameterViewModel<Int32> chipIOnlyParameter;
        private DeviceParameterViewModel<string> jesd204bValidParameter;

        // DDC parameters
        private DeviceParameterViewModel<string> ddcValidParameter;
        /// <summary>
        /// Written back to false before a reload so that the reload request acts once per toggle.
        /// </summary>
        private DeviceParameterViewModel<bool> reloadWizardParameter;
        /// <summary>
        /// Kept as a step view model as well as a value so CalculateValues can hide the DDC
        /// validity label when fewer than two DDCs are active.
        /// </summary>
        private WizardStepParameterViewModel ddcValidViewModel;
        private ValidationMessageProvider messageProvider;

        //This parameter has a different param view for WizardDevice vs MemoryMap
        private DeviceParameterViewModel<Int32> jtxMParameter;
        //These two hold views of the above JTx param
        private WizardStepParameterViewModel jtxMAdcParameter;
        /// <summary>
        /// Only one of jtxMAdcParameter and jtxMReadOnlyParameter is visible at a time;
        /// JesdMCfgChange chooses which.
        /// </summary>
        private WizardStepParameterViewModel jtxMReadOnlyParameter;

        private WizardStepViewModel jesdStepViewModel;
        /// <summary>
        /// Re-entrancy guard. It is true while CalculateValues, a reload or an M update runs, so
        /// nested ParameterDataChanged calls return at once; only CalculateValues' finally block
        /// clears it.
        /// </summary>
        private Boolean parameterDataChangedActive;

        /// <summary>
        /// The M value actually committed to the chip; the two views below mirror it.
        /// </summary>
        private int JtxMValue
        {
            get => jtxMParameter.ParameterValue;
            set => jtxMParameter.ParameterValue = value;
        }

        private int JtxMAdcValue
        {
            // The `as` cast returns null for a view model of another type, which makes the read
            // throw NullReferenceException.
            get => ((jtxMAdcParameter.ParameterViewModel) as DeviceParameterViewModel<int>).ParameterValue;
            set => ((jtxMAdcParameter.ParameterViewModel) as DeviceParameterViewModel<int>).ParameterValue = value;
        }

        private int JtxMReadOnlyValue
        {
            get => ((jtxMReadOnlyParameter.ParameterViewModel) as DeviceParameterViewModel<int>).ParameterValue;
            set => ((jtxMReadOnlyParameter.ParameterViewModel) as DeviceParameterViewModel<int>).ParameterValue = value;
        }

        /// <summary>
        /// Attaches every message to this controller as its source in the wizard's shared
        /// validation provider.
        /// </summary>
        private void AddMessage(String propName, ValidationMessageType msgType, ValidationMessageCode msgCode, String message)
        {
            messageProvider.AddMessage(this, propName, msgType, msgCode, message);
        }

        /// <summary>
        /// The order matters: parameters must be found before the DDC controllers are built from
        /// wizardParameters, and JesdMCfgChange reads those controllers.
        /// </summary>
        public void Initialize(WizardViewModel wizard)
        {
            messageProvider = wizard.Validation;
            // Flattens all steps into one list so that parameters are found by id whatever step
            // holds them.
            wizardParameters = wizard.Steps.SelectMany(s => s.Parameters).ToList();
            InitializeParameters(wizard);
            // Create DDC view controllers
            for (var i = 0; i < ChipProperties.TotalDDCs; i++)
            {
                // Each controller gets its DDC index and the same flattened parameter list.
                ddcViewControllers.Add(new DdcViewController(i, wizardParameters));
            }

            if (wizard.Device != null)
            {
                adcChannelPowerModeParameter = wizard.Device.Parameters["chan_pwr_mode"] as IPagedDeviceParameter<int>;
            }

            //Prime the UI controller
            ParameterDataChanged(null);
            // Called after the first calculation so M reflects the computed app mode and DDC state
            // at start-up.
            JesdMCfgChange();
        }

        /// <summary>
        /// Empties the list after disposal, so a later Initialize appends new controllers to an
        /// empty list.
        /// </summary>
        public void Dispose(WizardViewModel wizard)
        {
            ddcViewControllers.ForEach(p => p.Dispose());
            ddcViewControllers.Clear();
        }

        /// <summary>
        /// No per-step check; every step is accepted.
        /// </summary>
        public bool ValidateStep(WizardStepViewModel step)
        {
            return true;
        }

        /// <summary>
        /// Returns null, so the wizard gets no custom control for any step.
        /// </summary>
        public object StepControl(WizardStepViewModel step)
        {
            return default;
        }

        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            //commit any change in on screen parameters prior to Initialization
            var parms = new List<DeviceParameterViewModel>
                {
                    clockInParameter,
                    clockDividerParameter,
                    fadcParameter,
                    chipDecimationParameter,
                    chipAppModeParameter,
                    foutParameter,
                    jtxMParameter,
                    jtxLParameter,
                    jtxFparameter,
                    jtxNprimeParameter,
                    laneLineRateParameter,
                    refClockParameter,
                    chipIOnlyParameter,
                }.ToList();
            // Pushes each listed view model's pending value to its device parameter before the
            // chip is set up.
            parms.ForEach(p =>
                {
                    p.CommitDeferredWrite();
                });

            // Each DDC controller commits its own parameters.
            ddcViewControllers.ForEach(p =>
                {
                    p.CommitDeferredWrite();
                });

            //Adjust jtx_low_line_rate parameter on chip based on calculated lane rate.
            IDeviceParameter<int> jtxLowLineRateParm = wizard.Device.Parameters["jtx_low_line_rate"] as IDeviceParameter<int>;
            if (jtxLowLineRateParm != null)
            {
                // Sets the chip's line-rate band from the computed lane rate. Each band excludes
                // its lower bound and includes its upper bound: 10e9 falls in (6.8e9, 13.6e9] and
                // writes 0, and exactly 13.6e9 writes 0 as well, not 3. A rate above 16e9 or at or
                // below 1.6e9 leaves the register as it was.
                if ((((decimal)13.6E9) < laneLineRateParameter.ParameterValue) && (laneLineRateParameter.ParameterValue <= ((decimal)16e9)))
                {
                    jtxLowLineRateParm.Data = 3;
                }
                else if ((((decimal)6.8E9) < laneLineRateParameter.ParameterValue) && (laneLineRateParameter.ParameterValue <= ((decimal)13.6E9)))
                {
                    jtxLowLineRateParm.Data = 0;
                }
                else if ((((decimal)3.4E9) < laneLineRateParameter.ParameterValue) && (laneLineRateParameter.ParameterValue <= ((decimal)6.8E9)))
                {
                    jtxLowLineRateParm.Data = 1;
                }
                else if ((((decimal)1.6E9) < laneLineRateParameter.ParameterValue) && (laneLineRateParameter.ParameterValue <= ((decimal)3.4E9)))
                {
                    jtxLowLineRateParm.Data = 5;
                }
            }

            // The mixed-base check only applies with two or more DDCs; a single DDC cannot
            // disagree with itself.
            var ddcCnt = ParameterCalculations.NumberOfDdcs(chipAppModeParameter.ParameterValue);
            if (ddcCnt > 1)
            {
                var ddcIndex = ValidateDDCs(ddcCnt);
                if (ddcIndex >= 0)
                {
                    // The index printed is the DDC's position as returned by ValidateDDCs. The
                    // action still returns true, so this warning does not stop the wizard.
                    AddMessage("Decimation Base", ValidationMessageType.Warning, ValidationMessageCode.Unspecified, $"All DDCs must have the same base decimation ratio (HB, TB or FB). DDC {ddcIndex} does not match.");
                }
            }
            return true;
        }

        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
            // Drops events raised while this controller is itself writing view-model values.
            if (parameterDataChangedActive) return;

            // A null parameter, as sent by Initialize, skips the id checks and only recalculates.
            if (parameter != null)
            {
                //Detect if the wizard needs to be completely reloaded
                if (parameter.Id.Contains("reload_wizard"))
                {
                    // Set before the reload so the writes it makes do not re-enter. It stays set
                    // until CalculateValues below clears it.
                    parameterDataChangedActive = true;
                    // Reset first so the reload flag reads false once the reload finishes.
                    reloadWizardParameter.TrySetParameterValue(false);
                    ReloadWizard();
                }
                else if (parameter.Id == "chip_app_mode")
                {
                    parameterDataChangedActive = true;
                    // App mode decides how many virtual converters exist, so M must be recomputed.
                    JesdMCfgChange();
                }
                else if (parameter.Id.EndsWith("jtx_m_cfg_adc"))
                {
                    parameterDataChangedActive = true;
                    // A user edit of the editable M view is copied into the committed M parameter.
                    JesdMCfgChange();
                }
            }
            // Runs after any of the branches above, and also for parameters that match none of
            // them.
            CalculateValues();
        }

        /// <summary>
        /// Matches either the plain id or its virtual-parameter form, so callers use the short
        /// name. First throws InvalidOperationException if neither exists, and the `as` cast yields
        /// null if the view model has another value type.
        /// </summary>
        private DeviceParameterViewModel<T> FindParameter<T>(string id) where T : IEquatable<T>, IComparable<T>
        {
            var vpId = StandardCaptureChipEx.VirtualParameterPrefix + id;
            return wizardParameters.First(parm => parm.Id == id || parm.Id == vpId).ParameterViewModel as DeviceParameterViewModel<T>;
        }

        /// Init the wizard with parameter values obtained from the given chip
        private void InitializeParameters(WizardViewModel wizard)
        {
            //find parameter VMs
            clockInParameter = FindParameter<Decimal>("ClockInput");
            clockDividerParameter = FindParameter<Int32>("clkdiv_ratio");
            fadcParameter = FindParameter<Decimal>("Fs");
            chipDecimationParameter = FindParameter<Int32>("chip_dec_ratio");
            chipAppModeParameter = FindParameter<Int32>("chip_app_mode");
            foutParameter = FindParameter<Decimal>("Fout");
            reloadWizardParameter = FindParameter<Boolean>("reload_wizard");

            //JESD params
            jtxLParameter = FindParameter<Int32>("jtx_l_adc");
            jtxFparameter = FindParameter<Int32>("jtx_f_cfg");
            jtxSParameter = FindParameter<byte>("jtx_s_adc");
            jtxHDParameter = FindParameter<byte>("jtx_hd_adc");
            jtxNprimeParameter = FindParameter<Int32>("jtx_np_cfg");
            laneLineRateParameter = FindParameter<decimal>("LaneLineRate");
            refClockParameter = FindParameter<decimal>("RefClock");
            chipIOnlyParameter = FindParameter<Int32>("chip_i_only");

            // validation results text labels
            jesd204bValidParameter = FindParameter<String>("Jesd_params_valid");
            // Kept as a wizard step parameter and not just a value, because its visibility is
            // toggled later.
            ddcValidViewModel = wizardParameters.First(p => p.Id == "DDC_params_valid");
            ddcValidParameter = ddcValidViewModel.ParameterViewModel as DeviceParameterViewModel<String>;

            //Configure the DDC JTX_M parameter views appropriately
            //Get the original wizard parameter
            var jtxMWizParm = wizardParameters.First(p => p.Id == "jtx_m_cfg");
            // The main M view model, which is never shown; the other two views feed it.
            jtxMParameter = jtxMWizParm.ParameterViewModel as DeviceParameterViewModel<Int32>;
            //Get the other wizard views of the same parameter
            jtxMAdcParameter = wizardParameters.First(p => p.Id.EndsWith("jtx_m_cfg_adc"));
            jtxMReadOnlyParameter = wizardParameters.First(p => p.Id.EndsWith("jtx_m_cfg_ddc"));
            jesdStepViewModel = wizard.Steps.First(st => st.Name == "JESD204B");
            // Both are hidden here; JesdMCfgChange in Initialize later shows either the editable
            // or the read-only view.
            jesdStepViewModel.HideParameter(jtxMWizParm);
            jesdStepViewModel.HideParameter(jtxMReadOnlyParameter);
            
            //Hook up the clock div chip params here

            (StandardCaptureChipEx.Instance as AD9695CaptureChip).LinkClockParams(clockInParameter.Parameter, clockDividerParameter.Parameter);
        }

        private void JesdMCfgChange()
        {
            // When DDCs give virtual converters, M is fixed by their count and stored as count
            // minus one: 4 converters give a stored M of 3. The read-only view shows it and the
            // editable view is hidden.
            var ddcCount = ParameterCalculations.NumberOfVirtualConverters(chipAppModeParameter.ParameterValue, ddcViewControllers);
            if (ddcCount > 0)
            {
                jesdStepViewModel.HideParameter(jtxMAdcParameter);
                jesdStepViewModel.UnhideParameter(jtxMReadOnlyParameter);
                JtxMReadOnlyValue = ddcCount - 1;
                JtxMValue = ddcCount - 1;
            }
            else
            {
                jesdStepViewModel.UnhideParameter(jtxMAdcParameter);
                jesdStepViewModel.HideParameter(jtxMReadOnlyParameter);
                // With no virtual converters the user's ADC value becomes M unchanged.
                JtxMValue = JtxMAdcValue;
            }
        }

        private void UpdateParameter<T>(string paramId) where T : IEquatable<T>, IComparable<T>
        {
            try
            {
                // First throws if no wizard parameter has this id; that and the null errors below
                // all end in the catch.
                var parmVM = wizardParameters.First(p => p.Id == paramId).ParameterViewModel as DeviceParameterViewModel<T>;
                // Tries the chip's parameter set first, without the flag FindParameter takes, then
                // falls back to the memory map by the same id.
                IDeviceParameter<T> memMapParm = StandardCaptureChipEx.Instance.Parameters.FindParameter(paramId, false) as IDeviceParameter<T>;
                if (memMapParm == null) memMapParm = StandardCaptureChipEx.Instance.MemoryMap.Parameters[paramId] as IDeviceParameter<T>;
                parmVM.ParameterValue = memMapParm.Data;
            }
            catch
            {
                // Any failure becomes a warning naming the parameter; the reload goes on with the
                // other parameters.
                AddMessage(paramId, ValidationMessageType.Warning, ValidationMessageCode.MissingParameter, $"Error Locating Parameter");
            }
        }

        /// <summary>
        /// Used when the chip and wizard ids or types differ; the convert delegate writes the
        /// wizard value itself.
        /// </summary>
        private void UpdateParameter<ChipT, WizardT>(string chipId, string wizId, Action<ChipT, DeviceParameterViewModel<WizardT>> convert) where WizardT : IEquatable<WizardT>, IComparable<WizardT>
        {
            try
            {
                var parmVM = wizardParameters.First(p => p.Id == wizId).ParameterViewModel as DeviceParameterViewModel<WizardT>;
                IDeviceParameter<ChipT> memMapParm = StandardCaptureChipEx.Instance.Parameters[chipId] as IDeviceParameter<ChipT>;
                convert(memMapParm.Data, parmVM);
            }
            catch
            {
                // The message key joins both ids so the failing pair can be told apart.
                AddMessage(chipId + ";" + wizId, ValidationMessageType.Warning, ValidationMessageCode.MissingParameter, $"Error Locating Parameter");
            }
        }

        /// <summary>
        /// Unlike UpdateParameter, this writes the converted value to both the wizard view model
        /// and the chip parameter with the wizard id. The JESD source is found by its
        /// virtual-parameter unique id.
        /// </summary>
        private void UpdateJesdParameter<CT, WT>(string jesdId, string wizId, Func<CT, WT> convert) where WT : IEquatable<WT>, IComparable<WT>
        {
            try
            {
                var jesdUniqueId = StandardCaptureChipEx.VirtualParameterPrefix + jesdId;
                IDeviceParameter<CT> jesdParm = CaptureChip.JesdParameters.First(p => p.UniqueId == jesdUniqueId) as IDeviceParameter<CT>;
                var wizParameterViewModel = FindParameter<WT>(wizId);
                IDeviceParameter<WT> chipParm = CaptureChip.Parameters.FindParameter(wizId, false) as IDeviceParameter<WT>;
                // If the chip has no parameter with the wizard id, chipParm is null and the write
                // below throws after the view model has already been set.
                var convValue = convert(jesdParm.Data);
                wizParameterViewModel.ParameterValue = convValue;
                chipParm.Data = convValue;
            }
            catch
            {
                AddMessage(jesdId + " => " + wizId, ValidationMessageType.Warning, ValidationMessageCode.MissingParameter, $"Error Locating Parameter");
            }
        }

        /// <summary>
        /// Reads chip state back into the wizard. Single-value parameters come first, then five
        /// registers and the NCO frequency for each DDC, and last the JESD values and the M views.
        /// </summary>
        private void ReloadWizard()
        {
            UpdateParameter<Decimal>("ClockInput");

            UpdateParameter<Int32>("chip_app_mode");

            // update per-channel ddc settings
            for (var i = 0; i < ChipProperties.TotalDDCs; i++)
            {
                //Update the conversion register
                UpdateParameter<Int32>($"ddc_{i}_c2r_en");

                //Update the mixer register
                UpdateParameter<Int32>($"ddc_{i}_mixer_sel");

                //Update the sel_i register
                UpdateParameter<Int32>($"ddc_{i}_i_sel");

                //Update the sel_q register
                UpdateParameter<Int32>($"ddc_{i}_q_sel");

                //Update the decimation register
                UpdateParameter<Int32>($"virtual-parameter-decimation_select_ddc{i}");

                //Update NCO Freq
                UpdateParameter<BigInteger, Decimal>($"ddc_{i}_phase_inc", $"ddc_{i}_nco_freq", (val, parm) =>
                {
                    // Reads Fs fresh inside the delegate, so the current chip sample rate is used
                    // for each DDC.
                    var fs = (StandardCaptureChipEx.Instance.Parameters[VirtualParameterPrefix + "Fs"] as IDeviceParameter<Decimal>).Data;
                    // Frequency = phase increment × Fs / 2^48. For example, an increment of 2^46
                    // with Fs = 3e9 gives 750e6.
                    var fcw = ((Decimal)val * fs) / ((Decimal)Math.Pow(2, 48));
                    parm.ParameterValue = fcw;
                });
            }

            //Update the JESD wizard parameters with data from the chip parameters
            //This is complicated by the Wizard extra parameters used to configure this upper layer.

            UpdateJesdParameter<byte, Int32>("m", "jtx_m_cfg", val => val);
            UpdateJesdParameter<byte, Int32>("l", "jtx_l_adc", val => val);
            UpdateJesdParameter<byte, Int32>("f", "jtx_f_cfg", val => val);
            // Only 7, 11 and 15 pass through; any other chip value becomes 15.
            UpdateJesdParameter<byte, Int32>("np", "jtx_np_cfg", 
                val => val == 7 || val == 11 || val == 15 ? val : (byte)15 
                );
            // The read-only view always takes the reloaded M. The editable ADC view takes it only
            // when it is 0 or 1.
            JtxMReadOnlyValue = JtxMValue;
            if (JtxMValue < 2) JtxMAdcValue = JtxMValue;
        }

        private void CalculateValues()
        {
            try
            {
                // Set at the start, so every view-model write in this method is shielded from
                // re-entry until finally.
                parameterDataChangedActive = true;
                /* Update calculations */

                var numberOfDdc = ParameterCalculations.NumberOfDdcs(chipAppModeParameter.ParameterValue);

                if (numberOfDdc > 0)
                {
                    // Despite its name, maxDecimation ends up as the smallest DecimationRatio
                    // among the active DDCs; int.MaxValue is only the seed for Math.Min.
                    int maxDecimation = int.MaxValue;
                    int isOutputReal = 1;
                    for (int ddcChan = 0; ddcChan < numberOfDdc; ddcChan++)
                    {
                        ddcViewControllers[ddcChan].UpdateDecimation();
                        // isOutputReal stays 1 only if every active DDC outputs real data; one
                        // complex DDC makes it 0.
                        isOutputReal &= ddcViewControllers[ddcChan].IsOutputReal ? 1 : 0;
                        maxDecimation = Math.Min(maxDecimation, ddcViewControllers[ddcChan].DecimationRatio);
                    }

                    //Parameter is essentially a constant to the chip
                    if (chipIOnlyParameter.ParameterValue != isOutputReal)
                    {
                        chipIOnlyParameter.ParameterValue = isOutputReal;
                        // M is recomputed when the real/complex flag flips, before the line-rate
                        // calculation below reads JtxMValue.
                        JesdMCfgChange();
                    }

                    // The chip decimation parameter is encoded from the smallest DDC ratio, and
                    // Fout below is decoded back from it.
                    chipDecimationParameter.ParameterValue = ParameterCalculations.ConvertChipDecRatioToParameter(maxDecimation);

                    if (numberOfDdc > 1)
                    {
                        ddcValidViewModel.IsHidden = false;
                        // Mismatched bases are shown as text in the label and are also stored on
                        // the chip object as its DDC validation result.
                        var ii = ValidateDDCs(numberOfDdc);
                        if (ii >= 0)
                        {
                            var result = String.Format("DDC {0} decimation is an invalid match combination", ii);
                            ddcValidParameter.ParameterValue = result;
                            (StandardCaptureChipEx.Instance as AdcChipBase).DdcValidationResult = result;
                        }
                        else
                        {
                            ddcValidParameter.ParameterValue = "Valid";
                            (StandardCaptureChipEx.Instance as AdcChipBase).DdcValidationResult = "Valid";
                        }
                    }
                    else
                    {
                        ddcValidParameter.ParameterValue = "Valid";
                        (StandardCaptureChipEx.Instance as AdcChipBase).DdcValidationResult = "Valid";
                        ddcValidViewModel.IsHidden = true;
                    }

                }
                else
                {
                    //Parameter is essentially a constant to the chip
                    chipIOnlyParameter.ParameterValue = 1;

                    //No DDC modes, pass-through only
                    chipDecimationParameter.ParameterValue = 0;
                    ddcValidParameter.ParameterValue = "Valid";
                    (StandardCaptureChipEx.Instance as AdcChipBase).DdcValidationResult = "Valid";
                    ddcValidViewModel.IsHidden = true;
                }

                //Show/hide ddc page ViewModels as appropriate
                for (var ii = 0; ii < ChipProperties.TotalDDCs; ii++)
                {
                    // Shows only the first numberOfDdc controllers: with 2 active DDCs, indices 0
                    // and 1 are shown and the rest hidden.
                    ddcViewControllers[ii].Show(ii < numberOfDdc);
                }

                var clkDiv = ParameterCalculations.ClockDivider(clockDividerParameter.ParameterValue);

                // Fadc = clock input / divider factor, e.g. 3e9 / 2 = 1.5e9. A decoded chip
                // decimation of 4 then gives Fout = 375e6.
                fadcParameter.ParameterValue = clockInParameter.ParameterValue / clkDiv;
                Decimal maxDDCDec = ParameterCalculations.ConvertParameterToChipDecRatio(chipDecimationParameter.ParameterValue);
                foutParameter.ParameterValue = fadcParameter.ParameterValue / maxDDCDec;

                for (var ii = 0; ii < numberOfDdc; ii++)
                {
                    // Each active DDC gets the new ADC rate to recompute its bandwidth.
                    ddcViewControllers[ii].UpdateBandwidth(fadcParameter.ParameterValue);
                }

                //In valid mode, we will silently change L to 3 for param 2
                if ((jtxLParameter.ParameterValue == 2) && (jtxNprimeParameter.ParameterValue != 11))
                {
                    // A stored L of 2 is allowed only with Np 11; otherwise it moves to 3. The
                    // choices filter set next removes 2 from the L list under the same condition,
                    // so the value and the list agree.
                    jtxLParameter.ParameterValue = 3;
                }
                //go back and edit the value restrictions for this parameter
                (jtxLParameter.Validator as EnumerationValidationViewModel<Int32>).ValueChoicesFilter =
                    (element =>
                        jtxNprimeParameter.ParameterValue == 11 || !(element.Value == 2));

                // M, L and Np are stored as value minus one, so each is incremented before the
                // line-rate formula; a stored M of 3 means 4 converters.
                var jvd_M = JtxMValue + 1;
                var jvd_L = jtxLParameter.ParameterValue + 1;
                var jvd_Np = jtxNprimeParameter.ParameterValue + 1;
                var dataRate = foutParameter.ParameterValue;
                laneLineRateParameter.ParameterValue = ParameterCalculations.CalculateLineRate(jvd_M, jvd_L, jvd_Np, dataRate);
                // Reference clock = lane rate / 20, e.g. 10e9 gives 500e6.
                refClockParameter.ParameterValue = laneLineRateParameter.ParameterValue / 20;
                ValidateJesd();
            }
            catch (Exception e)
            {
                // Any exception is shown as a generic warning and traced; values written before
                // the failure stay as they were.
                AddMessage("Unknown", ValidationMessageType.Warning, ValidationMessageCode.Unknown, "An internal error has occurred processing your last parameter change.");
                TraceLogger.WriteLine($"Exception in Chip.AD9695.InitializationWizardController.cs, ParameterDataChanged\n{e.Message}\nSource: {e.Source}");
            }
            finally
            {
                parameterDataChangedActive = false;
            }

        }

        //Returns -1 if not valid, otherwise, index of DDC to fix
        private int ValidateDDCs(int numddcs)
        {
            // Returns -1 when all active DDCs share one decimation base, or the index of a DDC
            // whose base is least common. DecimationBase, cast to int, indexes a 4-slot array, so
            // it must be 0 to 3.
            var result = -1;
            int[] buckets = new int[4];
            for (int ii = 0; ii < numddcs; ii++)
            {
                buckets[(int)ddcViewControllers[ii].DecimationBase]++;
            }
            // Example: bases [0, 0, 1] give buckets [2, 1, 0, 0]. Bucket 1 has the fewest, so DDC
            // 2 is returned. Equal counts [0, 1] give DDC 1.
            if (buckets.Count(p => p > 0) > 1)
            {
                //in the event of a conflict, show the least frequently occuring error
                var indexMin = -1;
                // Picks the least-populated non-empty bucket; "<=" makes a later bucket win a tie.
                // The first DDC in that bucket is returned.
                buckets.ForEach((idx, cnt) =>
                {
                    // Empty buckets are skipped, so a base no DDC uses is never chosen.
                    if (cnt > 0)
                        if ((indexMin < 0) || (cnt <= buckets[indexMin]))
                            indexMin = idx;
                });
                // The returned value is a position in ddcViewControllers; callers print it as "DDC n".
                for (int ii = 0; ii < numddcs && result < 0; ii++)
                    if ((int)ddcViewControllers[ii].DecimationBase == indexMin) result = ii;
            }
            // Stays -1 when fewer than two distinct bases occur, including when numddcs is 0.
            return result;
        }

        private bool ValidateJesd()
        {
            // Zero in the I-only flag means complex output; IsValid receives it as the external
            // flag.
            var bexternal = chipIOnlyParameter.ParameterValue == 0;
            byte jtxS = 0;
            byte jtxHD = 0;
            // Values are cast to byte and passed in stored, minus-one form. On success IsValid
            // fills S and HD through the ref arguments.
            var result = JESD204Validation.IsValid((byte)jtxLParameter.ParameterValue,
                                                    (byte)JtxMValue,
                                                    (byte)jtxFparameter.ParameterValue,
                                                    (byte)jtxNprimeParameter.ParameterValue,
                                                    bexternal, ref jtxS, ref jtxHD);
            if (result)
            {
                // S and HD are updated only when the configuration is valid; otherwise they keep
                // their earlier values.
                jtxSParameter.ParameterValue = jtxS;
                jtxHDParameter.ParameterValue = jtxHD;
            }
            var txt = result ? "Valid" : "Unsupported";
            // The same text goes to the wizard label and to the chip object's JESD result.
            jesd204bValidParameter.ParameterValue = txt;
            (StandardCaptureChipEx.Instance as AdcChipBase).JesdValidationResult = txt;
            return result;
        }
    }
}
