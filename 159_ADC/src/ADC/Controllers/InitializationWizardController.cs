/*
 * Binds the AD9208 capture wizard's parameter view models to the capture chip and its FPGA, and
 * keeps dependent values consistent while the user edits them. Initialize resolves every view
 * model once and builds one DdcViewController per DDC. Every edit flows through
 * ParameterDataChanged, which may first reload from the chip or re-derive the JESD M setting, then
 * runs CalculateValues to recompute rates, decimation, lane line rate and the validity strings. A
 * shared flag guards against re-entry when those recalculations change other parameters.
 * ExecuteWizardAction commits the deferred writes and runs the pre-init sequences.
 */
using Chip.AD9208;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using ADC.Helpers;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation.ViewModels;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using System.Windows;
using DortaTor.Csa.Logging;
using DortaTor.Csa;
using System;

namespace ADC.Controllers
{
    /// <summary>
    /// Contains all the logic for performing the Capture Setup wizard tasks.
    /// </summary>
    public class InitializationWizardController : IWizardController
    {
        /// <summary>
        /// Prefix used only when ReloadWizard builds decimation and lane-count ids; FindParameter
        /// and the JESD helpers use the prefix from StandardCaptureChipEx instead.
        /// </summary>
        private const string VirtualParameterPrefix = "virtual-parameter-";

        #region Private Members

        /// <summary>
        /// All parameter view models for the wizard.
        /// </summary>
        private List<WizardStepParameterViewModel> wizardParameters;
        /// <summary>
        /// Collection of one controller per virtual converter 
        /// </summary>
        private List<DdcViewController> ddcViewControllers = new List<DdcViewController>();

        /// <summary>
        /// View models resolved once in InitializeParameters; the rest of the class reads and
        /// writes the wizard only through these fields, so they must be set before any other method
        /// runs.
        /// </summary>
        DeviceParameterViewModel<decimal> clockInParameter;
        DeviceParameterViewModel<int> clockDividerParameter;
        DeviceParameterViewModel<decimal> fadcParameter;
        DeviceParameterViewModel<int> chipDecimationParameter;
        DeviceParameterViewModel<int> chipAppModeParameter;
        DeviceParameterViewModel<decimal> fsx4Parameter;
        WizardStepParameterViewModel fsx4ViewModel;
        /// <summary>
        /// Hidden M value that is actually committed; JesdMCfgChange copies either the ADC choice
        /// or the virtual-converter count into it.
        /// </summary>
        int JtxMValue { get { return jtxMParameter.ParameterValue; } set { jtxMParameter.ParameterValue = value; } }
        /// <summary>
        /// The user-selectable M used when no virtual converters are active; the cast yields null,
        /// and the access throws, if the view model is not int-typed.
        /// </summary>
        int JtxMAdcValue { get { return (jtxMAdcParameter.ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue; }
                        set { (jtxMAdcParameter.ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue = value; } }
        /// <summary>
        /// The M value shown while DDCs are active; it mirrors JtxMValue rather than taking user
        /// input.
        /// </summary>
        int JtxMReadOnlyValue { get { return (jtxMReadOnlyParameter.ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue; }
                             set { (jtxMReadOnlyParameter.ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue = value; } }
        
        DeviceParameterViewModel<decimal> laneLineRateParameter;
        DeviceParameterViewModel<decimal> refClockParameter;
        DeviceParameterViewModel<decimal> foutParameter;
        DeviceParameterViewModel<int> jtxLParameter;
        DeviceParameterViewModel<int> jtxFParameter;
        DeviceParameterViewModel<byte> jtxSParameter;
        DeviceParameterViewModel<byte> jtxHDParameter;
        DeviceParameterViewModel<int> jtxNprimeParameter;
        DeviceParameterViewModel<int> chipIOnlyParameter;
        DeviceParameterViewModel<string> jesd204bValidParameter;
        DeviceParameterViewModel<string> ddcValidParameter;
        DeviceParameterViewModel<bool> reloadWizardParameter;

        IPagedDeviceParameter<int> adcChannelPowerModeParameter;

        /// <summary>
        /// Kept as the wizard view model, not just the typed parameter, so CalculateValues can show
        /// or hide the DDC validity row.
        /// </summary>
        WizardStepParameterViewModel ddcValidViewModel;
        /// <summary>
        /// Taken from wizard.Validation in Initialize; every error this controller reports goes
        /// through it.
        /// </summary>
        ValidationMessageProvider messageProvider;

        DeviceParameterViewModel<int> jtxMParameter;
        /// <summary>
        /// Wizard-level view models for the two M variants, kept so JesdMCfgChange can hide one and
        /// show the other on the JESD204B step.
        /// </summary>
        WizardStepParameterViewModel jtxMAdcParameter;
        WizardStepParameterViewModel jtxMReadOnlyParameter;
        WizardStepViewModel jesdStepViewModel;
        /// <summary>
        /// Re-entry guard: while true, ParameterDataChanged returns at once, so values changed
        /// inside JesdMCfgChange, ReloadWizard or CalculateValues do not trigger another round of
        /// recalculation. CalculateValues clears it in its finally block.
        /// </summary>
        bool parameterDataChangedActive = false;
        /// <summary>
        /// The JESD error currently posted, remembered so CalculateValues can remove it before
        /// posting a new one and keep at most one such message.
        /// </summary>
        ValidationMessage jesdValidationMessage = null;

        private void AddMessage(string propName, ValidationMessageType msgType, ValidationMessageCode msgCode, string message)

        {
            // Passes this controller as the source object of the message.
            messageProvider.AddMessage(this, propName, msgType, msgCode, message);
        }
        #endregion

        #region IWizardController implementation

        /// <summary>
        /// Set in Initialize from StandardCaptureChipEx.Instance; the as-cast leaves it null if the
        /// instance is some other chip type, and the next line would then throw.
        /// </summary>
        AD9208CaptureChip chip;
        ChipBase fpgachip;

        /// <summary>
        /// Order matters here: view models and chip references must exist before the DDC
        /// controllers, the FSx4 visibility and the first recalculation use them.
        /// </summary>
        public void Initialize(WizardViewModel wizard)
        {

            // Flattens the parameters of all steps into one list, which is the search space for
            // every lookup below.
            wizardParameters = wizard.Steps.SelectMany(s => s.Parameters).ToList();
            messageProvider = wizard.Validation;
            chip = ADC.Helpers.StandardCaptureChipEx.Instance as AD9208CaptureChip;
            fpgachip = chip.FpgaChip;

                InitializeParameters(wizard);

            for (int c = 0; c < ChipProperties.TotalDDCs; c++)
            {
                // One controller per DDC index, each given the shared parameter list so it can
                // resolve its own view models.
                ddcViewControllers.Add(new DdcViewController(c, wizardParameters));
            }

            if (wizard.Device != null)
            {
                adcChannelPowerModeParameter = wizard.Device.Parameters["chan_pwr_mode"] as IPagedDeviceParameter<int>;
            }

            // FSx4 support is decided only by whether the FPGA chip name contains "ADS8"; it gates
            // the FSx4 row and the FPGA writes in ExecuteWizardAction.
            fx4Capable = fpgachip.Name.Contains("ADS8");

            fsx4ViewModel.IsHidden = !fx4Capable;

            // A null parameter skips the per-parameter branches and just runs CalculateValues, so
            // derived values are filled in before the user edits anything.
            ParameterDataChanged(null);

            // Picks which M view model is visible for the initial application mode. It runs after
            // CalculateValues has already cleared the guard flag.
            JesdMCfgChange();
        }

        /// <inheritdoc/>
        public void Dispose(WizardViewModel wizard)
        {
            // Each DDC controller is disposed before the list is cleared.
            ddcViewControllers.ForEach(p => { p.Dispose(); });
            ddcViewControllers.Clear();
        }

        /// <inheritdoc/>
        public bool ValidateStep(WizardStepViewModel step)
        {
            // No per-step checks; errors are reported through the validation provider instead of
            // by blocking a step.
            return true;
        }

        /// <inheritdoc/>
        public object StepControl(WizardStepViewModel step)
        {
            return null;
        }

        /// <inheritdoc/>
        public bool ExecuteWizardAction(WizardViewModel wizard)
        {

            // The listed view models hold deferred writes that reach the chip only when committed
            // below. fsx4Parameter is absent here and is committed only inside the FSx4 branch.
            var vmspv = new List<DeviceParameterViewModel>
            {
                clockInParameter,
                clockDividerParameter,
                fadcParameter,
                chipDecimationParameter,
                chipAppModeParameter,
                foutParameter,
                jtxMParameter,
                jtxLParameter,
                jtxFParameter,
                jtxNprimeParameter,
                laneLineRateParameter,
                refClockParameter,
                chipIOnlyParameter
            }.ToList();

            vmspv.ForEach(p => p.CommitDeferredWrite());

            // DDC parameters are committed by their own controllers after the shared chip
            // parameters.
            ddcViewControllers.ForEach(p => { p.CommitDeferredWrite(); });

            // Perform FPGA Writes and reads as necessary
            if (fx4Capable)
            {
                // Looked up on the FPGA chip rather than the ADC chip; the as-cast gives null if
                // the type differs.
                IDeviceParameter<bool> fsx4ModeEnableParm = fpgachip.Parameters["fsx4_en"] as IDeviceParameter<bool>;
                fsx4Parameter.CommitDeferredWrite();

                // Value 1 clears fsx4_en; any other FSx4 value sets it.
                if (fsx4Parameter.ParameterValue == 1) { // FSx4 Mode 0 special case - Set MODE0_SEL FPGA reg
                    chip.writeRegister(0x570, 0xFF);
                    chip.readRegister(0x570);
                    fsx4ModeEnableParm.Data = false;
                } else {
                    // 0.8 selects 0xFE, and every other non-1 value, such as 0.4, selects 0xFD.
                    UInt64 mode0_cfg =  (fsx4Parameter.ParameterValue == (decimal).8) ? 0xFE : (UInt64)0xFD;
                    chip.writeRegister(0x570, mode0_cfg);
                    chip.readRegister(0x570);
                    fsx4ModeEnableParm.Data = true;
                }

                // Runs the FPGA's PreChipInit sequence after the register write and the flag are
                // set, so it sees the new FSx4 state.
                DeviceSequenceTransaction t;
                fpgachip.Sequences.TryGetSequence(DeviceSequenceId.PreChipInit, out t);
                TransactionManager.ExecuteTransaction(t);
            }

            // special-case for low lane line rate parameter
            IDeviceParameter<int> laneLineRateParm = wizard.Device.Parameters["jtx_low_line_rate"] as IDeviceParameter<int>;
            // Devices without jtx_low_line_rate skip the band mapping entirely.
            if (laneLineRateParm != null)
            {
                // Each band is open at the bottom and closed at the top. For example, 10e9 lies in
                // (6.8e9, 13.6e9] and writes 0x00, while exactly 13.6e9 also writes 0x00 rather
                // than 0x03. Rates at or below 1.6e9 or above 16e9 leave the parameter unchanged.
                if ((decimal)13.6e9 < laneLineRateParameter.ParameterValue && laneLineRateParameter.ParameterValue <= (decimal)16.0e9)
                    laneLineRateParm.Data = 0x03;
                else if ((decimal)6.8e9 < laneLineRateParameter.ParameterValue && laneLineRateParameter.ParameterValue <= (decimal)13.6e9)
                    laneLineRateParm.Data = 0x00;
                else if ((decimal)3.4e9 < laneLineRateParameter.ParameterValue && laneLineRateParameter.ParameterValue <= (decimal)6.8e9)
                    laneLineRateParm.Data = 0x01;
                else if ((decimal)1.6e9 < laneLineRateParameter.ParameterValue && laneLineRateParameter.ParameterValue <= (decimal)3.4e9)
                    laneLineRateParm.Data = 0x05;
            }

            // Rechecks the DDC bases at commit time. A mismatch only posts an error; the method
            // still returns true and runs the sequences.
            int numActive = ParameterCalculations.NumberOfDdcs(this.chipAppModeParameter.ParameterValue);

            if (numActive > 1)
            {
                int violator = ValidateDDCs(numActive);
                if (violator >= 0)
                {
                    AddMessage("Decimation Base", ValidationMessageType.Error, ValidationMessageCode.Custom, string.Format("All DDCs must have the same base decimation ratio (HB, TB or FB). DDC {0} does not match.", violator));
                }
            }

            // The ADC chip's own PreChipInit sequence runs after all deferred writes have been
            // committed.
            ChipBase cp = ADC.Helpers.StandardCaptureChipEx.Instance;
            DeviceSequenceTransaction trn;
            cp.Sequences.TryGetSequence(DeviceSequenceId.PreChipInit, out trn);
            TransactionManager.ExecuteTransaction(trn);

            // Then the FPGA sequence is run for the same chip through the helper.
            FpgaMethods.RunFpgaSequence(ADC.Helpers.StandardCaptureChipEx.Instance, DeviceSequenceId.PreChipInit);

            return true;
        }

        /// <inheritdoc/>
        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {

            // Changes made by this controller's own recalculations land here and are ignored while
            // the flag is set.
            if (parameterDataChangedActive)
                return;

            if (parameter != null)
            {
                // Matched with Contains, so any id that includes reload_wizard triggers a reload.
                // The trigger is set back to false with the guard already raised, so that reset
                // does not re-enter.
                if (parameter.Id.Contains(@"reload_wizard"))
                {
                    parameterDataChangedActive = true;
                    reloadWizardParameter.TrySetParameterValue(false);
                    ReloadWizard();
                }
                else if (parameter.Id == @"chip_app_mode")
                {
                    // Changing the application mode changes how many DDCs and virtual converters
                    // are active, so the M selection is rebuilt.
                    parameterDataChangedActive = true;
                    JesdMCfgChange();
                }
                else if (parameter.Id.EndsWith(@"jtx_m_cfg_adc"))
                {
                    parameterDataChangedActive = true;
                    JesdMCfgChange();
                }
                else if (parameter.Id == @"fsx4mode")
                {
                    // This branch does not raise the guard first, so the parameters it changes can
                    // re-enter ParameterDataChanged before CalculateValues runs.
                    updateFsx4settings();
                }
            }

            // Runs for every change, including the branches above, so derived values always follow
            // the latest edit.
            CalculateValues();
        }
        #endregion IWizardController implementation

        /// <summary>
        /// Tries to find the parameter associated with the specified ID.
        /// </summary>
        /// <param name="id">The ID of the parameter to get.</param>
        /// <returns>The view-model associated with the specified ID, otherwise <see langword="null"/>.</returns>
        private DeviceParameterViewModel<T> FindParameter<T>(string id) where T : IEquatable<T>, IComparable<T>
        {
            // Matches either the plain id or its virtual-parameter form. First throws when neither
            // exists, and the as-cast returns null when the view model has a different value type.
            var vpId = ADC.Helpers.StandardCaptureChipEx.VirtualParameterPrefix + id;
            return wizardParameters.First(parm => parm.Id == id || parm.Id == vpId).ParameterViewModel as DeviceParameterViewModel<T>;
        }

        /// <summary>
        /// Tries to find the parameter associated with the specified ID and reutrns the wizard parameter view model as an out parameter.
        /// </summary>
        /// <param name="id">The ID of the parameter to get.</param>
        /// <param name="parameter">When this method returns, contains the found view-model, if any.</param>
        /// <returns>The view-model associated with the specified ID, otherwise <see langword="null"/>.</returns>
        private DeviceParameterViewModel<T> FindParameter<T>(string id, out WizardStepParameterViewModel parameter) where T : IEquatable<T>, IComparable<T>
        {
            // Same lookup as the overload above, but also hands back the wizard view model so its
            // visibility can be changed later.
            var vpId = ADC.Helpers.StandardCaptureChipEx.VirtualParameterPrefix + id;
            parameter = wizardParameters.First(parm => parm.Id == id || parm.Id == vpId);
            return parameter.ParameterViewModel as DeviceParameterViewModel<T>;
        }


        /// <summary>
        /// Initializes all the parameters usied during the wizard.
        /// </summary>
        private void InitializeParameters(WizardViewModel wizard)
        {

            // Every lookup here throws through First if the wizard lacks the parameter, which
            // makes Initialize fail.
            clockInParameter = FindParameter<decimal>(ADC.Helpers.StandardCaptureChipEx.ClockInputId);
            clockDividerParameter = FindParameter<int>(AD9208CaptureChip.Parameter_ClkDiv);
            fadcParameter = FindParameter<decimal>(AD9208CaptureChip.Parameter_Fs);
            chipDecimationParameter = FindParameter<int>(AD9208CaptureChip.Parameter_ChipDecRatio);
            chipAppModeParameter = FindParameter<int>(AD9208CaptureChip.Parameter_ChipAppMode);
            fsx4Parameter = FindParameter<decimal>(AD9208CaptureChip.Parameter_FSx4, out fsx4ViewModel);
            foutParameter = FindParameter<decimal>(AD9208CaptureChip.Parameter_Fout);
            reloadWizardParameter = FindParameter<bool>(ADC.Helpers.StandardCaptureChipEx.ReloadWizardId);

            jtxLParameter = FindParameter<int>(AD9208CaptureChip.Parameter_JtxL);
            jtxFParameter = FindParameter<int>(AD9208CaptureChip.Parameter_JtxF);
            jtxSParameter = FindParameter<byte>(AD9208CaptureChip.Parameter_JtxS);
            jtxHDParameter = FindParameter<byte>(AD9208CaptureChip.Parameter_JtxHD);
            jtxNprimeParameter = FindParameter<int>(AD9208CaptureChip.Parameter_JtxNp);
            laneLineRateParameter = FindParameter<decimal>(ADC.Helpers.StandardCaptureChipEx.LaneLineRateId);
            refClockParameter = FindParameter<decimal>(ADC.Helpers.StandardCaptureChipEx.RefClockId);
            chipIOnlyParameter = FindParameter<int>(AD9208CaptureChip.Parameter_ChipIonly);
            jesd204bValidParameter = FindParameter<string>(ADC.Helpers.StandardCaptureChipEx.Jesd204bValidId);

            // Found by exact id with no virtual prefix, unlike the FindParameter lookups.
            ddcValidViewModel = wizardParameters.First(p => p.Id == @"DDC_params_valid");
            ddcValidParameter = ddcValidViewModel.ParameterViewModel as DeviceParameterViewModel<string>;

            // Fetched by exact id, but the two M variants below are matched by suffix.
            WizardStepParameterViewModel jtxMParm = wizardParameters.First(p => p.Id == @"jtx_m_cfg");
            jtxMParameter = jtxMParm.ParameterViewModel as DeviceParameterViewModel<int>;
            jtxMAdcParameter = wizardParameters.First(p => p.Id.EndsWith("jtx_m_cfg_adc"));
            jtxMReadOnlyParameter = wizardParameters.First(p => p.Id.EndsWith("jtx_m_cfg_ddc"));

            // Throws if no step is named JESD204B. The committed M and the read-only M start
            // hidden; JesdMCfgChange then decides what is shown.
            jesdStepViewModel = wizard.Steps.First(st => st.Name == @"JESD204B");
            jesdStepViewModel.HideParameter(jtxMParm);
            jesdStepViewModel.HideParameter(jtxMReadOnlyParameter);
        }

        // allows user to select only a m sub-param of adc jtx
        // m sub-param of ddc jtx is always 1 less than the number of virtual converters
        private void JesdMCfgChange()
        {
            // Any positive count means DDC output is in use. For example, 4 virtual converters
            // give M = 3 in both the read-only and committed values, because M is stored as count
            // minus one.
            int vconvs = ParameterCalculations.NumberOfVirtualConverters(chipAppModeParameter.ParameterValue, ddcViewControllers);
            if (vconvs > 0)
            {
                jesdStepViewModel.HideParameter(jtxMAdcParameter);
                jesdStepViewModel.UnhideParameter(jtxMReadOnlyParameter);
                JtxMReadOnlyValue = vconvs - 1;
                JtxMValue = vconvs - 1;
            }
            else
            {
                jesdStepViewModel.UnhideParameter(jtxMAdcParameter);
                jesdStepViewModel.HideParameter(jtxMReadOnlyParameter);
                // With no virtual converters, the user's ADC choice becomes the committed M.
                JtxMValue = JtxMAdcValue;
            }
        }

        /// <summary>
        /// Stays false until Initialize checks the FPGA name.
        /// </summary>
        bool fx4Capable = false;

        private void updateFsx4settings()
        {
            // Any FSx4 value other than 1 forces a fixed link setup: application mode 0, F = 1, N'
            // = 15, with M and L chosen by the value and then locked.
            if (fsx4Parameter.ParameterValue != 1) {

                // Setting the mode directly does not call JesdMCfgChange; the M values are written
                // explicitly below instead.
                chipAppModeParameter.ParameterValue = 0;

                // 0.8 gives M = 1 and L = 7, and 0.4 gives M = 0 and L = 3. Any other value leaves
                // M and L as they were but still locks them.
                if (fsx4Parameter.ParameterValue == (decimal)0.8) {
                    (jtxMAdcParameter.ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue = 0x01;
                    jtxLParameter.ParameterValue = 7;

                } else if (fsx4Parameter.ParameterValue == (decimal)0.4) {
                    (jtxMAdcParameter.ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue = 0x00;
                    jtxLParameter.ParameterValue = 3;
                }

                (jtxMAdcParameter.ParameterViewModel as DeviceParameterViewModel<int>).ParameterIsReadOnly = true;
                jtxLParameter.ParameterIsReadOnly = true;

                jtxFParameter.ParameterValue = 1;
                jtxFParameter.ParameterIsReadOnly = true;

                jtxNprimeParameter.ParameterValue = 15;
                jtxNprimeParameter.ParameterIsReadOnly = true;
            } else {
                (jtxMAdcParameter.ParameterViewModel as DeviceParameterViewModel<int>).ParameterIsReadOnly = false;
                // Returning to 1 unlocks the four fields and re-derives M from the current
                // application mode.
                jtxLParameter.ParameterIsReadOnly = false;
                jtxFParameter.ParameterIsReadOnly = false;
                jtxNprimeParameter.ParameterIsReadOnly = false;
                JesdMCfgChange();
            }
        }

        /// <summary>
        /// Copies a chip value into the wizard view model with the same id, so both must share a
        /// value type.
        /// </summary>
        private void UpdateParameter<T>(string paramId) where T : IEquatable<T>, IComparable<T> {

            try {
                // Any failure in the lookup, a cast or a null reference is caught and turned into
                // an error message instead of stopping the reload.
                var jesdparm = wizardParameters.First(p => p.Id == paramId).ParameterViewModel as DeviceParameterViewModel<T>;
                IDeviceParameter<T> parm = ADC.Helpers.StandardCaptureChipEx.Instance.Parameters.FindParameter(paramId) as IDeviceParameter<T>;
                if (parm == null) {
                    // Falls back to the memory-map parameters when the chip's parameter lookup
                    // gives null or a mismatched type.
                    parm = ADC.Helpers.StandardCaptureChipEx.Instance.MemoryMap.Parameters[paramId] as IDeviceParameter<T>;
                }

                jesdparm.ParameterValue = parm.Data;
            } catch {
                AddMessage(paramId, ValidationMessageType.Error, ValidationMessageCode.Unspecified, "Error Locating Parameter");
            }
        }

        /// <summary>
        /// Variant for values whose chip and wizard forms differ in id and type; the delegate
        /// converts the raw value and writes it into the view model itself.
        /// </summary>
        private void UpdateParameter<ChipT, WizardT>(string chipId, string wizId, Action<ChipT, DeviceParameterViewModel<WizardT>> convert)
            where WizardT : IEquatable<WizardT>, IComparable<WizardT>
        {
            try {
                var jesdparm = wizardParameters.First(p => p.Id == wizId).ParameterViewModel as DeviceParameterViewModel<WizardT>;
                IDeviceParameter<ChipT> fromparm = ADC.Helpers.StandardCaptureChipEx.Instance.Parameters[chipId] as IDeviceParameter<ChipT>;
                
                convert(fromparm.Data, jesdparm);
            } catch {
                AddMessage(chipId+";"+wizId, ValidationMessageType.Error, ValidationMessageCode.Unspecified, "Error Locating Parameter");
            }
        }

        /// <summary>
        /// Reads a JESD link value by its prefixed unique id, converts it, and writes the result to
        /// both the wizard view model and the chip parameter of the same id, keeping the two in
        /// step.
        /// </summary>
        private void UpdateJesdParameter<CT, WT>(string jesdId, string wizId, Func<CT, WT> convert)
            where WT : IEquatable<WT>, IComparable<WT>
        {
            try
            {
                string jesdUniqueId = ADC.Helpers.StandardCaptureChipEx.VirtualParameterPrefix + jesdId;
                IDeviceParameter<CT> fromParm = chip.JesdParameters.First(p => p.UniqueId == jesdUniqueId) as IDeviceParameter<CT>;
                
                DeviceParameterViewModel<WT> jesdParm = wizardParameters.First(p => p.Id == wizId).ParameterViewModel as DeviceParameterViewModel<WT>;
                IDeviceParameter<WT> toParm = chip.Parameters.First(p => p.UniqueId == wizId) as IDeviceParameter<WT>;

                WT result = convert(fromParm.Data);
                jesdParm.ParameterValue = result;
                toParm.Data = result;
            } catch {
                AddMessage(jesdId + ";" + wizId, ValidationMessageType.Error, ValidationMessageCode.Unspecified, "Error Locating Parameter");
            }
        }

        /// <summary>
        /// Pulls the current chip state back into the wizard: clock, mode, each DDC's settings,
        /// then the link parameters. It runs with the guard raised, so none of these writes trigger
        /// recalculation until ParameterDataChanged calls CalculateValues afterwards.
        /// </summary>
        private void ReloadWizard()
        {
            UpdateParameter<decimal>(ADC.Helpers.StandardCaptureChipEx.ClockInputId);
            UpdateParameter<int>(AD9208CaptureChip.Parameter_ChipAppMode);
            for (int d = 0; d < ChipProperties.TotalDDCs; d++)
            {
                // Local copy of the loop index for the format calls below.
                var dd = d;

                UpdateParameter<int>(string.Format("ddc_{0}_c2r_en", dd));
                UpdateParameter<int>(string.Format("ddc_{0}_mixer_sel", dd));
                UpdateParameter<int>(string.Format("ddc_{0}_i_sel", dd));
                UpdateParameter<int>(string.Format("ddc_{0}_q_sel", dd));

                // Builds the id with this class's own prefix constant.
                UpdateParameter<int>(string.Format("{0}decimation_select_ddc{1}", VirtualParameterPrefix, dd));

                UpdateParameter<System.Numerics.BigInteger, decimal>(string.Format("ddc_{0}_phase_inc", dd), string.Format("ddc_{0}_nco_freq", dd),
                    (val, parm) => {
                        var fs = ADC.Helpers.StandardCaptureChipEx.Instance.Parameters[VirtualParameterPrefix + AD9208CaptureChip.Parameter_Fs] as IDeviceParameter<decimal>;
                        // Turns the DDC phase increment into an NCO frequency as increment × Fs /
                        // 2^48. For example, an increment of 2^46 at Fs = 3e9 gives 0.75e9.
                        parm.ParameterValue = (decimal)val * fs.Data / (decimal)Math.Pow(2d, 48);
                    });
            }
            // M, L and F are copied from the JESD byte values unchanged.
            UpdateJesdParameter<byte, int>(@"m", @"jtx_m_cfg", (byte val) => val);
            UpdateJesdParameter<byte, int>(@"l", VirtualParameterPrefix+AD9208CaptureChip.Parameter_JtxL, (byte val) => val);
            UpdateJesdParameter<byte, int>(@"f", AD9208CaptureChip.Parameter_JtxF, (byte val) => val);
            // Only N' raw values 7, 11 and 15 are kept; anything else is loaded as 15.
            UpdateJesdParameter<byte, int>(@"np", AD9208CaptureChip.Parameter_JtxNp, (byte val) => {
                switch (val)
                {
                    case 7:
                    case 11:
                    case 15:
                        return val;
                    default:
                        return 15;
                }
            });

            // The read-only M always mirrors the reloaded value; the ADC choice is copied only for
            // values 0 and 1, and otherwise keeps its previous value.
            JtxMReadOnlyValue = JtxMValue;

            if (JtxMValue < 2)
                JtxMAdcValue = JtxMValue;
        }
        /// <summary>
        /// Recalculates the dependent values after a parameter value has been changed.
        /// </summary>
        private void CalculateValues()
        {
            // Holds the guard for the whole recalculation, so the many view-model writes below do
            // not re-enter it.
            try
            {
                parameterDataChangedActive = true;

                var numberOfActiveDdcs = ParameterCalculations.NumberOfDdcs(chipAppModeParameter.ParameterValue);

                if (numberOfActiveDdcs > 0)
                {
                    // if any ddc on, chip decimation goes to higher common denominator
                    var smallestDecimator = Int32.MaxValue;
                    // Starts at 1 and is ANDed with each active DDC's real-output flag, so it
                    // stays 1 only if every active DDC outputs real data.
                    int ddcompl = 1;
                    for (var ddc = 0; ddc < numberOfActiveDdcs; ddc++)
                    {
                        // Each DDC refreshes its own decimation before its ratio is read.
                        ddcViewControllers[ddc].UpdateDecimation();
                        ddcompl &= ddcViewControllers[ddc].IsOutputReal ? 1 : 0;
                        smallestDecimator = Math.Min(smallestDecimator, ddcViewControllers[ddc].DecimationRatio);
                    }

                    // The I-only setting changes the virtual-converter count, so M is re-derived
                    // only when the value actually flips.
                    if (chipIOnlyParameter.ParameterValue != ddcompl)
                    {
                        chipIOnlyParameter.ParameterValue = ddcompl;
                        JesdMCfgChange();
                    }

                    // The chip-level decimation follows the smallest DDC ratio among the active
                    // DDCs.
                    chipDecimationParameter.ParameterValue = ParameterCalculations.ConvertChipDecRatioToParameter(smallestDecimator);

                    if (numberOfActiveDdcs > 1)
                    {
                        // The validity row is shown only when two or more DDCs are active, since a
                        // single DDC cannot mismatch.
                        ddcValidViewModel.IsHidden = false;

                        var violator = ValidateDDCs(numberOfActiveDdcs);
                        if (violator >= 0)
                        {
                            var nvalid = string.Format("DDC {0} decimation is an invalid match combination", violator);
                            // The same text goes to the view model and to the chip object, so the
                            // chip carries the validation result too.
                            ddcValidParameter.ParameterValue = nvalid;
                            ((ADC.Helpers.StandardCaptureChipEx.Instance as ADC.Helpers.AdcChipBase)).DdcValidationResult = nvalid;
                            
                        } else
                        {
                            ddcValidParameter.ParameterValue = "Valid";
                            ((ADC.Helpers.StandardCaptureChipEx.Instance as ADC.Helpers.AdcChipBase)).DdcValidationResult = "Valid";
                        }
                    } else {
                        ddcValidParameter.ParameterValue = "Valid";
                        ((ADC.Helpers.StandardCaptureChipEx.Instance as ADC.Helpers.AdcChipBase)).DdcValidationResult = "Valid";
                        ddcValidViewModel.IsHidden = true;
                    }
                }
                else
                {
                    // With no DDCs active, I-only is set to 1, chip decimation to 0, and the DDC
                    // check is reported valid and hidden.
                    chipIOnlyParameter.ParameterValue = 1;
                    chipDecimationParameter.ParameterValue = 0;
                    ddcValidParameter.ParameterValue = "Valid";
                    ((ADC.Helpers.StandardCaptureChipEx.Instance as ADC.Helpers.AdcChipBase)).DdcValidationResult = "Valid";
                    ddcValidViewModel.IsHidden = true;
                }

                // Every DDC controller is told whether its index is below the active count, so
                // unused DDC rows are hidden.
                for (int ddc = 0; ddc < ChipProperties.TotalDDCs; ddc++)
                    ddcViewControllers[ddc].Show(ddc < numberOfActiveDdcs);

                var clockDivider = ParameterCalculations.ClockDivider(clockDividerParameter.ParameterValue);
                // For example, a 3e9 input clock with a divider of 1 gives Fadc = 3e9.
                var adcSampleRate = clockInParameter.ParameterValue / clockDivider;
                fadcParameter.ParameterValue = adcSampleRate;

                // calculate new jesd values
                decimal chipDecRatio = ParameterCalculations.ConvertParameterToChipDecRatio(chipDecimationParameter.ParameterValue);

                // Output rate is the ADC rate divided by the chip decimation ratio, so it follows
                // the decimation chosen above.
                foutParameter.ParameterValue = fadcParameter.ParameterValue / chipDecRatio;


                for (int ddc = 0; ddc < numberOfActiveDdcs; ddc++)
                {
                    // Bandwidth is refreshed only for active DDCs, using the new Fadc.
                    ddcViewControllers[ddc].UpdateBandwidth(fadcParameter.ParameterValue);
                }


                // more valid value calculations
                if (jtxLParameter.ParameterValue == 2 && jtxNprimeParameter.ParameterValue != 11)
                {
                    // A raw L of 2 is allowed only with a raw N' of 11; otherwise it is moved to
                    // 3, and the filter below hides that choice as well.
                    jtxLParameter.ParameterValue = 3;
                }

                (jtxLParameter.Validator as EnumerationValidationViewModel<int>).ValueChoicesFilter =
                    element => jtxNprimeParameter.ParameterValue == 11 || element.Value != 2;

                // Parameters store each count minus one, so a raw M of 1 means M = 2 is passed to
                // the rate calculation.
                int M = JtxMValue + 1;
                int L = jtxLParameter.ParameterValue + 1;
                int Np = jtxNprimeParameter.ParameterValue + 1;
                decimal Fout = foutParameter.ParameterValue;
                decimal fsx4 = fsx4Parameter.ParameterValue;


                laneLineRateParameter.ParameterValue = ADC.Helpers.ParameterCalculations.CalculateLineRate(M, L, Np, Fout, fsx4);
                // The reference clock is a fixed 1/20 of the lane rate. For example, 16e9 gives
                // 0.8e9.
                refClockParameter.ParameterValue = laneLineRateParameter.ParameterValue / 20;


                string jesdValid = "Valid";
                JesdValidation vresult = ValidateJesd();

                if (jesdValidationMessage != null)
                {
                    // Clears the previous JESD error first, so a combination that has become valid
                    // leaves no stale message.
                    messageProvider.RemoveMessage(jesdValidationMessage);
                    jesdValidationMessage = null;
                }

                if (vresult == JesdValidation.Unsupported)
                {
                    jesdValid = "Unsupported";

                    jesdValidationMessage = messageProvider.AddError(this, "JESD204B", ValidationMessageCode.ParameterValue, "The L/M/F/N' combination is not supported on the AD9208");
                }
                else if (vresult == JesdValidation.UnsupportedCapture)
                {
                    jesdValid = "No FPGA Support";

                    jesdValidationMessage = messageProvider.AddError(this, "JESD204B N'", ValidationMessageCode.ParameterValue, "The FPGA image for ADS7v2 only supports N' = 16");
                }

                // The validity text is stored both in the view model and on the chip object.
                jesd204bValidParameter.ParameterValue = jesdValid;
                (ADC.Helpers.StandardCaptureChipEx.Instance as ADC.Helpers.AdcChipBase).JesdValidationResult = jesdValid;
               
            }
            catch (Exception e)
            {
                // Any exception in the recalculation becomes one error message, using a generic
                // text when the exception carries none, and is also written to the trace log.
                string message = !string.IsNullOrEmpty(e.Message) ? e.Message : "An internal error has occurred processing your last parameter change.";
                AddMessage("Unknown", ValidationMessageType.Error, ValidationMessageCode.None, message);
                TraceLogger.WriteLine("Exception in Chip.AD9208.InitializationWizardController.cs, ParameterDataChanged\n" + e.Message + "\nSource: " + e.Source);
            }
            finally
            {
                // Always clears the guard, even after an exception, so later edits are processed
                // again.
                parameterDataChangedActive = false;
            }
        }

        /// <summary>
        /// Returns the index of a DDC whose base decimation differs from the others, or -1 when all
        /// active DDCs share one base.
        /// </summary>
        private int ValidateDDCs(int numddcs)
        {
            int rval = -1;
            // make list of counts in each base
            int[] buckets = new int[(int)DecimationBase.AllocSize];
            for (int d = 0; d < numddcs; d++)
                buckets[(int)ddcViewControllers[d].DecimationBase] += 1;

            // if we have EQ matches, we are valid
            if (buckets.Count(p => p > 0) > 1)
            {
                // otherwise find base with fewest members
                var indexMin = -1;
                buckets.ForEach((idx, cnt) =>
                {
                    if (cnt > 0)
                    {
                        // Picks the non-empty base with the smallest count. For example, bases HB,
                        // HB, TB, HB give counts HB = 3 and TB = 1, so TB is chosen and DDC 2 is
                        // reported.
                        if ((indexMin < 0) || (cnt <= buckets[indexMin]))
                            indexMin = idx;
                    }
                });

                // The first DDC in the smallest non-empty base is reported as the offending DDC.
                // When only one base is in use the result stays -1, meaning all active DDCs agree.
                for (int d = 0; d < numddcs && rval < 0; d++)
                    if ((int)ddcViewControllers[d].DecimationBase == indexMin) rval = d;
            }
            return rval;
        }

        /// <summary>
        /// Passes the raw stored L, M, F and N' values to the shared JESD validator, together with
        /// the FPGA board flags, and writes back the S and HD values it computes.
        /// </summary>
        JesdValidation ValidateJesd()
        {
            // SYSREF use is signalled when I-only is 0, that is, when at least one active DDC does
            // not output real data.
            bool jesdSysRef = (chipIOnlyParameter.ParameterValue == 0);

            // Starting values handed to the validator by reference; it may replace them.
            byte jtxS = 1;
            byte jtxHD = 0;


            var rval = JESD204Validation.IsValid(
                (byte)jtxLParameter.ParameterValue,
                (byte)this.JtxMValue,
                (byte)jtxFParameter.ParameterValue,
                (byte)jtxNprimeParameter.ParameterValue,
                jesdSysRef,
                ref jtxS,
                ref jtxHD,
                StandardCaptureChipEx.ADS7Connected,
                StandardCaptureChipEx.ADS8Connected
            );

            // S and HD are written back for any result except Unsupported, including
            // UnsupportedCapture.
            if (rval != JesdValidation.Unsupported)
            {
                jtxSParameter.ParameterValue = jtxS;
                jtxHDParameter.ParameterValue = jtxHD;
            }

            return rval;
        }

    }
}
