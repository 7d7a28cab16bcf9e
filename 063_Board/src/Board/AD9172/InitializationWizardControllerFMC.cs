/*
 * Drives a multi-step setup wizard for the AD917x board. It loads a device-specific mode table
 * from a text file and narrows it in a fixed order: link mode, then JESD mode, then channel
 * interpolation, then datapath interpolation, so the wizard only offers combinations that exist in
 * the table. From the current selections it derives lane rate, DAC clock, SYSREF clock, maximum
 * data rate and PLL dividers, and it keeps the board clock routing parameters consistent.
 * Initialize runs the whole cascade once, and ParameterDataChanged reruns the parts that depend on
 * the changed parameter. The filtered tables, preState and the hmc7044clks snapshot are shared
 * between methods, so call order matters. ExecuteWizardAction hands the snapshot and the committed
 * parameter values to a board setup sequence and runs it.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Validation.ViewModels;
using Board.AD9172.Sequences;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using Microsoft.Win32;
using DortaTor.Csa.UI.Services;   //使用WaitCursor

namespace Board.AD9172
{
    /// <summary>
    /// Implements the wizard controller contract. The framework calls Initialize first, then
    /// ParameterDataChanged for each edit, then ExecuteWizardAction. ValidateStep and StepControl
    /// are fixed stubs.
    /// </summary>
    public class InitializationWizardControllerFMC : DortaTor.Csa.Evaluation.Wizard.IWizardController
    {
        /// <summary>
        /// Parameters of every wizard step flattened into one list, so any parameter can be looked
        /// up by Id regardless of which step owns it. Filled in Initialize; every other method
        /// depends on it.
        /// </summary>
        public List<WizardStepParameterViewModel> wizardParameters;
        /// <summary>
        /// Helper that parses the mode file into a DataTable and filters tables with string
        /// conditions over columns named c10..c13.
        /// </summary>
        TextToDataTable.ConvertToTable txt = new TextToDataTable.ConvertToTable();
        /// <summary>
        /// Default file name, used when the device name matches none of the substrings tested in
        /// Initialize. Initialize then turns it into a full path under the plugin directory.
        /// </summary>
        string filepath = "AD9172_R2_Modes.txt";
        /// <summary>
        /// Unfiltered mode table. CalculateDataRange filters it directly and compares the result's
        /// reference against this instance.
        /// </summary>
        DataTable tableTxt = new DataTable();
        /// <summary>
        /// Rows of tableTxt whose c13 equals the current SetupLinkMode.
        /// </summary>
        DataTable tableResult1 = new DataTable();
        /// <summary>
        /// Rows of tableResult1 whose c10 equals the current SetupJESDmode. Used for the JESD
        /// parameter display and as the source of channel interpolation choices.
        /// </summary>
        DataTable tableResult2 = new DataTable();
        /// <summary>
        /// Rows of tableResult2 whose c11 equals the current SetupChannelInterp. Source of datapath
        /// interpolation choices.
        /// </summary>
        DataTable tableResult3 = new DataTable();
        /// <summary>
        /// Rows of tableResult3 whose c12 equals the current SetupDatapathInterp. Initialize
        /// displays it.
        /// </summary>
        DataTable tableResult4 = new DataTable();
        /// <summary>
        /// Result of filtering the full table on all four selections at once. Its first row, first
        /// column gives the maximum rate used by CalculateDataRange.
        /// </summary>
        DataTable tableResult5 = new DataTable();
        /// <summary>
        /// These parameter references are cached once in Initialize. DisplaySerdesParameter and
        /// CalculateMNdividers cast their ParameterViewModel to DeviceParameterViewModel&lt;int&gt;
        /// and write through them.
        /// </summary>
        WizardStepParameterViewModel m_name;
        WizardStepParameterViewModel l_name;
        WizardStepParameterViewModel s_name;
        WizardStepParameterViewModel f_name;
        WizardStepParameterViewModel k_name;
        WizardStepParameterViewModel n_name;
        WizardStepParameterViewModel np_name;
        WizardStepParameterViewModel dacclk;
        WizardStepParameterViewModel lanerate;
        WizardStepParameterViewModel maxdatarate;
        WizardStepParameterViewModel divisor_m_name;
        WizardStepParameterViewModel divisor_n_name;

        /// <summary>
        /// Choice values shared by several selector parameters. HMC7044 and ON_BOARD_CYSTAL are
        /// both 0, and SMA_J42 and SMA_J41 are both 1. Comparisons therefore hold whichever name is
        /// used; the names only say which parameter is meant.
        /// </summary>
        const int HMC7044 = 0;
        const int SMA_J42 = 1;
        const int ON_BOARD_CYSTAL = 0;
        const int SMA_J41 = 1;
        /// <summary>
        /// Base frequency for the lower reference input choices in retrieveHmcClock. The choice
        /// index p gives 2^(p-1) times this value.
        /// </summary>
        const int HMC7044_REFCLK_BASE = 3840000;
        /// <summary>
        /// Threshold index in retrieveHmcClock: choices below it scale this base by powers of two,
        /// and choices from it up scale 122880000. setupBoardClock writes it as the fixed reference
        /// input choice when the reference source is HMC7044.
        /// </summary>
        const int HMC7044_REFCLK_MAGCI_NUMBER = 6;

        /// <summary>
        /// Snapshot of derived clock values. It is rebuilt only at the start of
        /// ParameterDataChanged, so before the first edit it holds the struct's default zeros.
        /// ExecuteWizardAction and CalculateMNdividers read this snapshot rather than recomputing
        /// it.
        /// </summary>
        private hmcClocks hmc7044clks;

        /// <summary>
        /// DAC clock source seen on the previous setupBoardClock call. It starts at 0, which equals
        /// HMC7044, so the first switch to the other source is treated as a change away from
        /// HMC7044.
        /// </summary>
        private int preState;

        /// <summary>
        /// Sets up state for the wizard. It resolves the mode file path from the device name,
        /// caches parameter references, loads the table, and then runs the same dependency cascade
        /// ParameterDataChanged uses, in dependency order. Each lookup via First throws
        /// InvalidOperationException if a required parameter Id is missing from every step.
        /// </summary>
        public void Initialize(WizardViewModel wizard)
        {

            // Must run before anything else, because every later lookup searches this list.
            wizardParameters = wizard.Steps.SelectMany(s => s.Parameters).ToList();
            var dev = wizard.Device;
            if (dev == null)
                throw new InvalidOperationException("Device does not implement IObjectNode, "
                                                    + "so it cannot be used to find lookup table file path.");

            // Chooses the mode file by substring of the device name. The second if-chain is tested
            // independently of the first.
            if (dev.Name.Contains("AD9171"))
            {
                filepath = "AD9171_R2_Modes.txt";
            }
            else if (dev.Name.Contains("AD9173"))
            {
                filepath = "AD9173_R2_Modes.txt";
            }
            if (dev.Name.Contains("AD9175"))
            {
                filepath = "AD9175_R3_Modes.txt";
            }
            else if (dev.Name.Contains("AD9176") || dev.Name.Contains("AD9174"))
            {
                filepath = "AD9174_6_R3_Modes.txt";
            }

            // Resolves the file relative to the plugin directory, so only the bare file name is
            // chosen above.
            var pluginPath = dev.GetPluginDir("AD9172");
            filepath = Path.Combine(pluginPath, filepath);

            m_name = wizardParameters.First(p => p.Id == "M_NAME");

            l_name = wizardParameters.First(p => p.Id == "L_NAME");

            s_name = wizardParameters.First(p => p.Id == "S_NAME");

            f_name = wizardParameters.First(p => p.Id == "F_NAME");

            k_name = wizardParameters.First(p => p.Id == "K_NAME");

            n_name = wizardParameters.First(p => p.Id == "N_NAME");

            np_name = wizardParameters.First(p => p.Id == "NP_NAME");

            dacclk = wizardParameters.First(p => p.Id == "SetupDACCLK");

            lanerate = wizardParameters.First(p => p.Id == "SetupLaneRate");

            maxdatarate = wizardParameters.First(p => p.Id == "SetupMaxDataRate");

            divisor_m_name = wizardParameters.First(p => p.Id == "SetupDivisor_M");

            divisor_n_name = wizardParameters.First(p => p.Id == "SetupDivisor_N");

            // Order here matches the filter chain. Each SetTips step reads the table produced by
            // the previous LookupTableBased step and may reset its parameter to a valid value
            // before the next filter uses it. Reordering would filter on stale or invalid
            // selections.
            ReadTable();
            //table1
            LookupTableBasedLinkMode();

            SetTipsForJESDmode();
            LookupTableBasedJESDmode();
            // Shows the JESD parameters from the first row after the JESD mode filter, before
            // interpolation narrows it further.
            DisplaySerdesParameter(tableResult2);

            SetTipsForChannelInterp();
            CalculateLaneRate();
            LookupTableBasedChannelInterp();

            SetTipsForDatapathInterp();
            LookupTableBasedDatapathInterp();
            // Displays again from the fully narrowed table, so the final M_NAME..NP_NAME values
            // come from a row that matches all four selections.
            DisplaySerdesParameter(tableResult4);

            CalculateDataRange();
            SetupDCTestMode();

            // CalculateMNdividers here uses hmc7044clks, which still holds default zeros because
            // retrieveHmcClock has not run yet.
            CalculateSysrefClk();
            CalculateMNdividers();
            setupBoardClock();

            // These assignments run after the whole cascade, so the tables and derived values
            // above were computed from the link mode the parameter held before this point.
            wizardParameters.GetDeviceParameterViewModel<int>("SetupLinkMode").ParameterValue = 1;
            wizardParameters.GetDeviceParameterViewModel<int>("SetupADCOutDiv").ParameterValue = 3;
            wizardParameters.GetDeviceParameterViewModel<int>("SetupADCOutDiv").ParameterValue = 4;

        }

        /// <summary>
        /// Nothing to release: the tables and parameter references are only dropped with the
        /// controller.
        /// </summary>
        public void Dispose(WizardViewModel wizard)
        {
        }

        /// <summary>
        /// Reruns the parts of the cascade that depend on the changed parameter. Board clock
        /// parameters trigger routing updates and divider recalculation. Mode, interpolation, rate,
        /// DAC clock or subclass changes rerun the full table narrowing and all derived values. A
        /// parameter in neither group only refreshes the clock snapshot.
        /// </summary>
        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
            // Taken before setupBoardClock adjusts any routing parameter. The divider calculation
            // later in this call therefore uses clock values from before those adjustments, such
            // as a forced SMA_J41 reference or the fixed HMC reference choice.
            hmc7044clks = retrieveHmcClock();

            var channelInterp = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupChannelInterp");
            var datapathInterp = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupDatapathInterp");
            var inputRate = this.wizardParameters.GetDeviceParameterViewModel<decimal>("SetupInputDataRate");
            var pllenable = this.wizardParameters.GetDeviceParameterViewModel<bool>("SetupEnablePLL");
            var ai = Convert.ToDouble(channelInterp.ParameterValue * datapathInterp.ParameterValue * inputRate.ParameterValue);
            var pid = parameter.Id;
            if (pid == "SetupDacClkSourceFMC" || pid == "SetupRefClkSourceFMC" || pid == "SetupBrdRefClkFMC"
                || pid == "SetupBrdRefClkOtherFMC" || pid == "SetupRefInClkHmcFMC" || pid == "SetupDirClkSourceFMC"
                || pid == "SetupRefInClkOtherHmcFMC")
            {
                // Recomputes which routing parameters are enabled and forces dependent values
                // whenever any board clock selector or frequency field changes.
                setupBoardClock();
            }
            if (pid == "SetupDacClkSourceFMC" || pid == "SetupBrdRefClkFMC" || pid == "SetupBrdRefClkOtherFMC" || pid == "SetupDirClkSourceFMC")
            {
                // Only changes that alter the DAC clock source or the board reference frequency
                // need the DAC clock check and divider recomputation. The other board clock fields
                // only affect routing.
                CalculateDACCLK();
                CalculateMNdividers();
            }
            if (pid == "SetupLinkMode" || pid == "SetupJESDmode" || pid == "SetupChannelInterp" ||
                pid == "DCTestModeOptions" || pid == "SetupDatapathInterp" || pid == "SetupInputDataRate" || pid == "SetupDACCLK" ||
                pid == "SetupSubclass")
            {
                // Same narrowing order as Initialize. Here the JESD display uses tableResult2
                // only, and the lane rate is recomputed after all interpolation values are final.
                LookupTableBasedLinkMode();

                SetTipsForJESDmode();
                LookupTableBasedJESDmode();
                DisplaySerdesParameter(tableResult2);

                SetTipsForChannelInterp();
                LookupTableBasedChannelInterp();

                SetTipsForDatapathInterp();
                LookupTableBasedDatapathInterp();
                CalculateDataRange();

                // Called after CalculateDataRange, which has already run it once. This call
                // repeats the check with the same interpolation values.
                CalculateDACCLK();
                CalculateLaneRate();
                CalculateMNdividers();

                var subclassparameter = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupSubclass");
                var sysrefsourceparameter = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupSysrefSourceFMC");
                // The SYSREF source choice is editable only when subclass is 1. Any other subclass
                // value disables it.
                if (subclassparameter.ParameterValue == 1)
                {
                    sysrefsourceparameter.ParameterIsEnabled = true;
                }
                else
                {
                    sysrefsourceparameter.ParameterIsEnabled = false;
                }
                CalculateSysrefClk();

                SetupDCTestMode();
            }
        }

        /// <summary>
        /// Accepts every step. Parameter problems show up as validation errors on the parameters,
        /// not as a blocked step.
        /// </summary>
        public bool ValidateStep(WizardStepViewModel step)
        {
            return true;
        }

        /// <summary>
        /// Returning null leaves each step with the framework's default control.
        /// </summary>
        public object StepControl(WizardStepViewModel step)
        {
            return null;
        }

        /// <summary>
        /// Runs the board setup sequence with the current selections. Returns false if no sequence
        /// has this id or it is not the expected type, and true after the sequence has executed.
        /// </summary>
        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            DeviceSequenceTransaction sequence;

            const string id = "AD917x-FMCEBZSetup";
            if (wizard.Device.Sequences.TryGetSequence(id, out sequence))

            {
                var seq = sequence as AD917x_FMCEBZBoardSetupSequence;
                if (seq != null)
                {
                    // Gives the sequence a back reference to this controller, for example for
                    // SetParamterValue.
                    seq.controller = this;
                    //Set board clock
                    seq.DacRefClkin = hmc7044clks.dacRefInClock;
                    seq.HmcRefClkin = hmc7044clks.hmcRefInClock;
                    seq.DacClkSource = hmc7044clks.dacDirClkSource;
                    seq.DirDacClkSource = wizardParameters.GetDeviceParameterViewModel<int>("SetupDirClkSourceFMC").ParameterValue;

                    seq.Context = wizard.Device;
                    // Deferred writes are committed before the sequence runs, so the derived
                    // values computed by this controller reach the device parameters first.
                    wizardParameters.GetWizardParameter("SetupDACCLK").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("SetupLaneRate").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("SetupEnablePLL").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("SetupRealRefClk").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("SetupSysrefClk").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("SetupSysrefSourceFMC").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("M_NAME").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("L_NAME").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("S_NAME").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("F_NAME").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("K_NAME").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("N_NAME").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("NP_NAME").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("SetupDivisor_N").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("SetupDivisor_M").ParameterViewModel.CommitDeferredWrite();

                    // The wait cursor covers both the execution and the TryThrow call, and the
                    // using block disposes it even if either throws.
                    using (new WaitCursor())
                    {
                        seq.Command.Execute(null);
                        seq.TryThrow();
                    }

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes a computed double into a decimal parameter. The named parameter must be
        /// decimal-typed. Convert.ToDecimal throws OverflowException for NaN, infinity or
        /// magnitudes beyond decimal range, such as a zero divisor in a derived rate.
        /// </summary>
        public void SetParamterValue(string name, double value)
        {
            var param = this.wizardParameters.GetDeviceParameterViewModel<decimal>(name);
            param.ParameterValue = Convert.ToDecimal(value);
        }


        /// <summary>
        /// Keeps the board clock routing parameters consistent with each other in four passes: DAC
        /// clock source, reference input source, HMC reference input choice, and board reference
        /// choice. Each pass reads values the earlier passes may have just written, so the passes
        /// must stay in this order. Enable flags are changed only when they differ, which avoids
        /// redundant property writes.
        /// </summary>
        private void setupBoardClock()
        {
            // DacRef
            var dacrefsource = wizardParameters.GetDeviceParameterViewModel<int>("SetupDacClkSourceFMC").ParameterValue;
            var dacrefparameter = wizardParameters.First(p => p.Id == "SetupRefClkSourceFMC").ParameterViewModel;
            var dacdirparameter = wizardParameters.First(p => p.Id == "SetupDirClkSourceFMC").ParameterViewModel;
            // With HMC7044 as DAC source, the reference source selector is usable and the PLL is
            // forced on. The direct clock selector is locked out.
            if (dacrefsource == HMC7044)
            {
                if (!dacrefparameter.ParameterIsEnabled)
                {
                    dacrefparameter.ParameterIsEnabled = true;
                }
                wizardParameters.GetDeviceParameterViewModel<bool>("SetupEnablePLL").ParameterValue = true;
                if (dacdirparameter.ParameterIsEnabled)
                {
                    wizardParameters.First(p => p.Id == "SetupDirClkSourceFMC").ParameterViewModel.ParameterIsEnabled = false;
                }
                preState = HMC7044;
            }
            else
            {
                // On a switch away from HMC7044, the reference source is forced to SMA_J41. The
                // direct clock selector then becomes editable, because the check below sees
                // SMA_J41. Staying on the non-HMC source does not force it again, so a later user
                // choice is kept.
                if (preState == HMC7044)
                {
                    wizardParameters.GetDeviceParameterViewModel<int>("SetupRefClkSourceFMC").ParameterValue = SMA_J41;
                }
                if (!dacdirparameter.ParameterIsEnabled && wizardParameters.GetDeviceParameterViewModel<int>("SetupRefClkSourceFMC").ParameterValue == SMA_J41)
                {
                    dacdirparameter.ParameterIsEnabled = true;
                }
                // The PLL is forced off whenever the DAC source is not HMC7044.
                wizardParameters.GetDeviceParameterViewModel<bool>("SetupEnablePLL").ParameterValue = false;
                preState = SMA_J42;
            }
            var refinputsource = wizardParameters.GetDeviceParameterViewModel<int>("SetupRefClkSourceFMC").ParameterValue;
            var refinputhmc = wizardParameters.First(p => p.Id == "SetupRefInClkHmcFMC").ParameterViewModel;
            // Reference source 0 pins the HMC reference choice to HMC7044_REFCLK_MAGCI_NUMBER and
            // locks it. If the direct clock selector is still enabled, it is set to
            // ON_BOARD_CYSTAL and locked.
            if (refinputsource == HMC7044)
            {
                wizardParameters.GetDeviceParameterViewModel<int>("SetupRefInClkHmcFMC").ParameterValue = HMC7044_REFCLK_MAGCI_NUMBER;
                if (refinputhmc.ParameterIsEnabled)
                {
                    refinputhmc.ParameterIsEnabled = false;
                }
                if (dacdirparameter.ParameterIsEnabled)
                {
                    wizardParameters.GetDeviceParameterViewModel<int>("SetupDirClkSourceFMC").ParameterValue = ON_BOARD_CYSTAL;
                    wizardParameters.First(p => p.Id == "SetupDirClkSourceFMC").ParameterViewModel.ParameterIsEnabled = false;
                }
            }
            else
            {
                if (!refinputhmc.ParameterIsEnabled)
                {
                    refinputhmc.ParameterIsEnabled = true;
                }
            }
            var refinputhmcsource = wizardParameters.GetDeviceParameterViewModel<int>("SetupRefInClkHmcFMC").ParameterValue;
            var refinputhmcother = wizardParameters.First(p => p.Id == "SetupRefInClkOtherHmcFMC").ParameterViewModel;
            // Errors are cleared on every pass, so the 800 MHz error below reflects only the
            // current values.
            refinputhmcother.Validation.ClearErrors(refinputhmcother);
            // Choice 17 switches the HMC reference to the free-entry frequency field. Any other
            // choice disables that field.
            if (refinputhmcsource == 17)
            {
                if (!refinputhmcother.ParameterIsEnabled)
                {
                    refinputhmcother.ParameterIsEnabled = true;
                }
                var refinputhmcothervalue = wizardParameters.GetDeviceParameterViewModel<int>("SetupRefInClkOtherHmcFMC").ParameterValue;
                var refinputhmcsource2 = wizardParameters.GetDeviceParameterViewModel<int>("SetupDirClkSourceFMC").ParameterValue;
                // The 800000000 limit is checked only when the direct clock source is 0. The error
                // is attached to the free-entry field itself.
                if (refinputhmcsource2 == 0 && refinputhmcothervalue > 800000000)
                {
                    refinputhmcother.Validation.AddError(refinputhmcother, "ParameterValue",
                        ValidationMessageCode.InvalidParameterNumericType, "Invalid HMC7044 Ref Input Frequency. The maxium Ref Input Frequency is 800MHz.");
                }

            }
            else
            {
                if (refinputhmcother.ParameterIsEnabled)
                {
                    refinputhmcother.ParameterIsEnabled = false;
                }
            }

            var brdrefparameter = wizardParameters.First(p => p.Id == "SetupBrdRefClkFMC");
            // With the DAC source SMA_J42, the board reference choice is forced to 1 and locked.
            // Otherwise it is editable.
            if (dacrefsource == SMA_J42)
            {
                wizardParameters.GetDeviceParameterViewModel<int>("SetupBrdRefClkFMC").ParameterValue = 1;
                if (brdrefparameter.ParameterViewModel.ParameterIsEnabled)
                {
                    brdrefparameter.ParameterViewModel.ParameterIsEnabled = false;
                }
            }
            else
            {
                if (!brdrefparameter.ParameterViewModel.ParameterIsEnabled)
                {
                    brdrefparameter.ParameterViewModel.ParameterIsEnabled = true;
                }
            }
            var brdrefotherv = wizardParameters.GetDeviceParameterViewModel<int>("SetupBrdRefClkFMC").ParameterValue;
            var brdrefotherp = wizardParameters.First(p => p.Id == "SetupBrdRefClkOtherFMC");
            // As with the HMC reference, choice 17 enables the free-entry board reference
            // frequency.
            if (brdrefotherv == 17)
            {
                if (!brdrefotherp.ParameterViewModel.ParameterIsEnabled)
                {
                    brdrefotherp.ParameterViewModel.ParameterIsEnabled = true;
                }
            }
            else
            {
                if (brdrefotherp.ParameterViewModel.ParameterIsEnabled)
                {
                    brdrefotherp.ParameterViewModel.ParameterIsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Builds the clock snapshot from current parameter values. Worked values of the HMC
        /// reference: choice 1 gives 3840000, choice 5 gives 2^4*3840000 = 61440000, choice 6 gives
        /// (6+1-6)*122880000 = 122880000, choice 7 gives 245760000, and 17 takes the free-entry
        /// value.
        /// </summary>
        private hmcClocks retrieveHmcClock()
        {
            hmcClocks clks = new hmcClocks();
            int hmcparameter = wizardParameters.GetDeviceParameterViewModel<int>("SetupRefInClkHmcFMC").ParameterValue;
            var brdparameter = wizardParameters.GetDeviceParameterViewModel<int>("SetupBrdRefClkFMC").ParameterValue;
            // Equivalent to hmcparameter <= 5. Choice 0 gives 2^-1*3840000 = 1920000.
            if (hmcparameter + 1 <= HMC7044_REFCLK_MAGCI_NUMBER)
            {
                clks.hmcRefInClock = (int)(Math.Pow(2, hmcparameter - 1) * HMC7044_REFCLK_BASE);
            }
            else if (hmcparameter != 17)
            {
                clks.hmcRefInClock = (hmcparameter + 1 - HMC7044_REFCLK_MAGCI_NUMBER) * 122880000;
            }
            else
            {
                clks.hmcRefInClock = wizardParameters.GetDeviceParameterViewModel<int>("SetupRefInClkOtherHmcFMC").ParameterValue;
            }
            // Any DAC source other than HMC7044 is normalised to SMA_J42.
            clks.dacDirClkSource = wizardParameters.GetDeviceParameterViewModel<int>("SetupDacClkSourceFMC").ParameterValue == HMC7044 ? HMC7044 : SMA_J42;
            var dirParameter = wizardParameters.GetDeviceParameterViewModel<int>("SetupDirClkSourceFMC").ParameterValue;
            // With the external DAC source and the direct source at 0, the DAC reference is the
            // DAC clock value itself. Otherwise it comes from the board reference choice: for
            // example, choice 1 gives 122880000, and 17 takes the long-typed free-entry value.
            if (clks.dacDirClkSource == SMA_J42 && dirParameter == ON_BOARD_CYSTAL)
            {
                clks.dacRefInClock = (double)wizardParameters.GetDeviceParameterViewModel<decimal>("SetupDACCLK").ParameterValue;
            }
            else
            {
                if (brdparameter != 17)
                {
                    clks.dacRefInClock = brdparameter * 122880000;
                }
                else
                {
                    clks.dacRefInClock = wizardParameters.GetDeviceParameterViewModel<long>("SetupBrdRefClkOtherFMC").ParameterValue;
                }
            }

            clks.dacDirClkSource = wizardParameters.GetDeviceParameterViewModel<int>("SetupDacClkSourceFMC").ParameterValue == HMC7044 ? HMC7044 : SMA_J42;
            // With the external DAC source and any DC test mode active, the DAC reference is
            // reported as 0. CalculateMNdividers then treats 0 as one of its error-checking cases.
            if (clks.dacDirClkSource == SMA_J42 && wizardParameters.GetDeviceParameterViewModel<int>("DCTestModeOptions").ParameterValue > 0)
            {
                clks.dacRefInClock = 0;
            }
            // Reduced to 0 or 1: 0 only when the reference source parameter equals 0.
            clks.hmcRefInSource = wizardParameters.GetDeviceParameterViewModel<int>("SetupRefClkSourceFMC").ParameterValue == ON_BOARD_CYSTAL ? 0 : 1;

            return clks;
        }

        /// <summary>
        /// Enables the DC test inputs that match the mode after validateDCTestMode has adjusted
        /// that mode to the current interpolation settings. Mode 1 enables the six per-channel DC
        /// values, mode 2 enables the two main test data values, and any other value disables all
        /// eight.
        /// </summary>
        private void SetupDCTestMode()
        {
            // Must run first, because it may change DCTestModeOptions before the branches below
            // read it.
            validateDCTestMode();

            var dctestmodeoptions = this.wizardParameters.GetDeviceParameterViewModel<int>("DCTestModeOptions");
            var setupChannel0DC = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel0DC");
            var setupChannel1DC = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel1DC");
            var setupChannel2DC = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel2DC");
            var setupChannel3DC = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel3DC");
            var setupChannel4DC = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel4DC");
            var setupChannel5DC = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel5DC");
            var mainDCTestData0 = this.wizardParameters.GetDeviceParameterViewModel<decimal>("MainDCTestData_0");
            var mainDCTestData1 = this.wizardParameters.GetDeviceParameterViewModel<decimal>("MainDCTestData_1");

            if (dctestmodeoptions.ParameterValue == 1)  // Fixed Vpos
            {
                setupChannel0DC.ParameterIsEnabled = true;
                setupChannel1DC.ParameterIsEnabled = true;
                setupChannel2DC.ParameterIsEnabled = true;
                setupChannel3DC.ParameterIsEnabled = true;
                setupChannel4DC.ParameterIsEnabled = true;
                setupChannel5DC.ParameterIsEnabled = true;
                mainDCTestData0.ParameterIsEnabled = false;
                mainDCTestData1.ParameterIsEnabled = false;
            }
            else if (dctestmodeoptions.ParameterValue == 2)  // Constant DC
            {
                setupChannel0DC.ParameterIsEnabled = false;
                setupChannel1DC.ParameterIsEnabled = false;
                setupChannel2DC.ParameterIsEnabled = false;
                setupChannel3DC.ParameterIsEnabled = false;
                setupChannel4DC.ParameterIsEnabled = false;
                setupChannel5DC.ParameterIsEnabled = false;
                mainDCTestData0.ParameterIsEnabled = true;
                mainDCTestData1.ParameterIsEnabled = true;
            }
            else  // DC Test OFF
            {
                setupChannel0DC.ParameterIsEnabled = false;
                setupChannel1DC.ParameterIsEnabled = false;
                setupChannel2DC.ParameterIsEnabled = false;
                setupChannel3DC.ParameterIsEnabled = false;
                setupChannel4DC.ParameterIsEnabled = false;
                setupChannel5DC.ParameterIsEnabled = false;
                mainDCTestData0.ParameterIsEnabled = false;
                mainDCTestData1.ParameterIsEnabled = false;
            }
        }

        /// <summary>
        /// Coerces an active DC test mode to one the interpolation settings allow. Both
        /// interpolations at 1 turn it off (0). Only channel interpolation at 1 forces mode 2, and
        /// only datapath interpolation at 1 forces mode 1. With both above 1, the chosen mode is
        /// kept. A mode of 0 is never changed.
        /// </summary>
        private void validateDCTestMode()
        {

            var setupChannelInterp = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupChannelInterp").ParameterValue;
            var datapathInterp = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupDatapathInterp").ParameterValue;
            var dctestmodeoptions = this.wizardParameters.GetDeviceParameterViewModel<int>("DCTestModeOptions");
            if (dctestmodeoptions.ParameterValue > 0)
            {
                if (setupChannelInterp == 1 && datapathInterp == 1)
                {
                    dctestmodeoptions.ParameterValue = 0;
                }
                else if (setupChannelInterp == 1)
                {
                    dctestmodeoptions.ParameterValue = 2;
                }
                else if (datapathInterp == 1)
                {
                    dctestmodeoptions.ParameterValue = 1;
                }
            }
        }

        /// <summary>
        /// Replaces the full table from filepath. Every filter chain starts from this result, so it
        /// must run before any LookupTableBased step.
        /// </summary>
        private void ReadTable()
        {
            tableTxt = txt.convertToDataTable(filepath);
        }


        /// <summary>
        /// Starts the filter chain: keeps rows whose c13 text equals the current link mode. The
        /// condition compares text, so the table values must match the integer's ToString form
        /// exactly.
        /// </summary>
        private void LookupTableBasedLinkMode()
        {
            var linkModeValue = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupLinkMode").ParameterValue;
            string linkMode = linkModeValue.ToString();
            string linkModeString = "c13='" + linkMode + "'";
            tableResult1 = txt.selectTableWithConditions(tableTxt, linkModeString);
            var rowsnum = tableResult1.Rows.Count;

        }

        /// <summary>
        /// Restricts the JESD mode choices to the c10 values present for the current link mode, and
        /// resets the selection to the smallest valid value if the current one is absent. list[0]
        /// needs at least one row; an empty tableResult1 makes the indexing throw
        /// ArgumentOutOfRangeException. Duplicate values are harmless, because only membership is
        /// tested.
        /// </summary>
        private void SetTipsForJESDmode()
        {
            int i;
            var list = new List<int>();

            for (i = 0; i < tableResult1.Rows.Count; i++)
            {
                list.Add(Convert.ToInt32(tableResult1.Rows[i]["c10"]));
            }
            list.Sort();
            var validJEDSvalues = list.ToArray();

            var jesdmode = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupJESDmode");
            var validator = jesdmode != null ? jesdmode.Validator as EnumerationValidationViewModel<int> : null;
            var min = list[0];
            var max = list[list.Count - 1];
            // The filter captures the array built from this call's rows, so the offered choices
            // change only when this method runs again.
            validator.ValueChoicesFilter = (element) => validJEDSvalues.Contains(element.Value);
            if (!list.Contains(jesdmode.ParameterValue))
            {
                jesdmode.ParameterValue = min;
            }
        }

        /// <summary>
        /// Second filter: narrows tableResult1 to rows whose c10 equals the JESD mode, which
        /// SetTipsForJESDmode has already made valid.
        /// </summary>
        private void LookupTableBasedJESDmode()
        {
            var JESDmode = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupJESDmode").ParameterValue;
            string jesdModeStr = JESDmode.ToString();
            string JESDmodeString = "c10='" + jesdModeStr + "'";
            tableResult2 = txt.selectTableWithConditions(tableResult1, JESDmodeString);
        }

        /// <summary>
        /// Same pattern as SetTipsForJESDmode, using c11 of tableResult2 for channel interpolation.
        /// After any reset it recomputes the data range, which also reruns the DAC clock check with
        /// the corrected value.
        /// </summary>
        private void SetTipsForChannelInterp()
        {
            int i;
            var list = new List<int>();

            for (i = 0; i < tableResult2.Rows.Count; i++)
            {
                list.Add(Convert.ToInt32(tableResult2.Rows[i]["c11"]));
            }
            list.Sort();
            var validvalues = list.ToArray();

            var channelInterp = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupChannelInterp");
            var validator = channelInterp != null ? channelInterp.Validator as EnumerationValidationViewModel<int> : null;
            var min = list[0];
            var max = list[list.Count - 1];
            validator.ValueChoicesFilter = (element) => validvalues.Contains(element.Value);
            if (!list.Contains(channelInterp.ParameterValue))
            {
                channelInterp.ParameterValue = min;
            }
            CalculateDataRange();
        }

        /// <summary>
        /// Third filter: narrows tableResult2 by c11 to the current channel interpolation.
        /// </summary>
        private void LookupTableBasedChannelInterp()
        {
            var channelInterp = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupChannelInterp").ParameterValue;
            string channelInterpStr = channelInterp.ToString();
            string channelInterpString = "c11='" + channelInterpStr + "'";
            tableResult3 = txt.selectTableWithConditions(tableResult2, channelInterpString);
        }

        /// <summary>
        /// Same pattern, using c12 of tableResult3 for datapath interpolation, followed by a data
        /// range recomputation.
        /// </summary>
        private void SetTipsForDatapathInterp()
        {
            int i;
            var list = new List<int>();

            for (i = 0; i < tableResult3.Rows.Count; i++)
            {
                list.Add(Convert.ToInt32(tableResult3.Rows[i]["c12"]));
            }
            list.Sort();
            var validvalues = list.ToArray();

            var datapathInterp = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupDatapathInterp");
            var validator = datapathInterp != null ? datapathInterp.Validator as EnumerationValidationViewModel<int> : null;
            var min = list[0];
            var max = list[list.Count - 1];
            validator.ValueChoicesFilter = (element) => validvalues.Contains(element.Value);
            if (!list.Contains(datapathInterp.ParameterValue))
            {
                datapathInterp.ParameterValue = min;
            }
            CalculateDataRange();
        }

        /// <summary>
        /// Last filter: narrows tableResult3 by c12, so tableResult4 matches all four selections.
        /// </summary>
        private void LookupTableBasedDatapathInterp()
        {
            var datapathInterp = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupDatapathInterp").ParameterValue;
            string datapathInterpStr = datapathInterp.ToString();
            string datapathInterpString = "c12='" + datapathInterpStr + "'";
            tableResult4 = txt.selectTableWithConditions(tableResult3, datapathInterpString);
        }

        /// <summary>
        /// Reads the first row of the given table. It needs at least one row and every cell
        /// convertible to int. It writes columns 3 through 9 in order into M_NAME, L_NAME, S_NAME,
        /// F_NAME, K_NAME, N_NAME and NP_NAME. It then enables the channel, NCO, gain and DC inputs
        /// according to the column 3 value and link mode, and finally recomputes the lane rate from
        /// the new values.
        /// </summary>
        private void DisplaySerdesParameter(DataTable table)
        {
            int j;
            var list = new List<int>();

            for (j = 0; j < table.Columns.Count; j++)
            {
                list.Add(Convert.ToInt32(table.Rows[0][j]));
            }
            // Column 3 drives both M_NAME and the enable pattern below. Column 4 goes to L_NAME,
            // and so on down to column 9 for NP_NAME.
            int l = list[3];
            int lane = list[4];
            int m = list[5];
            int v = list[6];
            int f = list[7];
            int k = list[8];
            int np = list[9];

            ((DeviceParameterViewModel<int>)m_name.ParameterViewModel).ParameterValue = l;

            ((DeviceParameterViewModel<int>)l_name.ParameterViewModel).ParameterValue = lane;

            ((DeviceParameterViewModel<int>)s_name.ParameterViewModel).ParameterValue = m;

            ((DeviceParameterViewModel<int>)f_name.ParameterViewModel).ParameterValue = v;

            ((DeviceParameterViewModel<int>)k_name.ParameterViewModel).ParameterValue = f;

            ((DeviceParameterViewModel<int>)n_name.ParameterViewModel).ParameterValue = k;

            ((DeviceParameterViewModel<int>)np_name.ParameterViewModel).ParameterValue = np;

            // This variable holds SetupLinkMode, and the branch below splits on link mode 0 versus
            // any other value.
            var jesdmode = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupLinkMode");
            var channelInterp = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupChannelInterp");
            var datapathInterp = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupDatapathInterp");
            var channel0 = this.wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel0");
            var channel1 = this.wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel1");
            var channel2 = this.wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel2");
            var channel3 = this.wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel3");
            var channel4 = this.wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel4");
            var channel5 = this.wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel5");
            var finalnco1 = this.wizardParameters.GetDeviceParameterViewModel<decimal>("SetupFinalNCO0");
            var finalnco2 = this.wizardParameters.GetDeviceParameterViewModel<decimal>("SetupFinalNCO1");
            var ch0gain = this.wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel0Gain");
            var ch1gain = this.wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel1Gain");
            var ch2gain = this.wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel2Gain");
            var ch3gain = this.wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel3Gain");
            var ch4gain = this.wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel4Gain");
            var ch5gain = this.wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel5Gain");
            var ch0dc = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel0DC");
            var ch1dc = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel1DC");
            var ch2dc = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel2DC");
            var ch3dc = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel3DC");
            var ch4dc = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel4DC");
            var ch5dc = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel5DC");

            // Link mode 0 uses channels 0 to 2 and NCO 0. Other link modes also use channels 3 to
            // 5 and NCO 1. Within each, the column 3 value 1, 2, 4 or 6 selects how many inputs
            // are enabled. Any other value leaves the previous enable states untouched.
            if (jesdmode.ParameterValue == 0)
            {

                if (l == 1)
                {
                    channel0.ParameterIsEnabled = false;
                    channel1.ParameterIsEnabled = false;
                    channel2.ParameterIsEnabled = false;
                    channel3.ParameterIsEnabled = false;
                    channel4.ParameterIsEnabled = false;
                    channel5.ParameterIsEnabled = false;
                    finalnco1.ParameterIsEnabled = false;
                    finalnco2.ParameterIsEnabled = false;
                    ch0gain.ParameterIsEnabled = false;
                    ch1gain.ParameterIsEnabled = false;
                    ch2gain.ParameterIsEnabled = false;
                    ch3gain.ParameterIsEnabled = false;
                    ch4gain.ParameterIsEnabled = false;
                    ch5gain.ParameterIsEnabled = false;
                    ch0dc.ParameterIsEnabled = false;
                    ch1dc.ParameterIsEnabled = false;
                    ch2dc.ParameterIsEnabled = false;
                    ch3dc.ParameterIsEnabled = false;
                    ch4dc.ParameterIsEnabled = false;
                    ch5dc.ParameterIsEnabled = false;
                }
                else if (l == 2)
                {
                    // With a column 3 value of 2, channel 0 inputs follow channel interpolation
                    // and the NCO follows datapath interpolation. An interpolation of 1 disables
                    // the stage it belongs to.
                    if (channelInterp.ParameterValue == 1)
                    {
                        channel0.ParameterIsEnabled = false;
                        ch0gain.ParameterIsEnabled = false;
                        ch0dc.ParameterIsEnabled = false;
                    }
                    else
                    {
                        channel0.ParameterIsEnabled = true;
                        ch0gain.ParameterIsEnabled = true;
                        ch0dc.ParameterIsEnabled = true;
                    }
                    if (datapathInterp.ParameterValue == 1)
                    {
                        finalnco1.ParameterIsEnabled = false;
                    }
                    else
                    {
                        finalnco1.ParameterIsEnabled = true;
                    }
                    channel1.ParameterIsEnabled = false;
                    channel2.ParameterIsEnabled = false;
                    channel3.ParameterIsEnabled = false;
                    channel4.ParameterIsEnabled = false;
                    channel5.ParameterIsEnabled = false;
                    finalnco2.ParameterIsEnabled = false;
                    ch1gain.ParameterIsEnabled = false;
                    ch2gain.ParameterIsEnabled = false;
                    ch3gain.ParameterIsEnabled = false;
                    ch4gain.ParameterIsEnabled = false;
                    ch5gain.ParameterIsEnabled = false;
                    ch1dc.ParameterIsEnabled = false;
                    ch2dc.ParameterIsEnabled = false;
                    ch3dc.ParameterIsEnabled = false;
                    ch4dc.ParameterIsEnabled = false;
                    ch5dc.ParameterIsEnabled = false;
                }
                //m=4
                else if (l == 4)
                {
                    channel0.ParameterIsEnabled = true;
                    channel1.ParameterIsEnabled = true;
                    channel2.ParameterIsEnabled = false;
                    channel3.ParameterIsEnabled = false;
                    channel4.ParameterIsEnabled = false;
                    channel5.ParameterIsEnabled = false;
                    finalnco1.ParameterIsEnabled = true;
                    finalnco2.ParameterIsEnabled = false;
                    ch0gain.ParameterIsEnabled = true;
                    ch1gain.ParameterIsEnabled = true;
                    ch2gain.ParameterIsEnabled = false;
                    ch3gain.ParameterIsEnabled = false;
                    ch4gain.ParameterIsEnabled = false;
                    ch5gain.ParameterIsEnabled = false;
                    ch0dc.ParameterIsEnabled = true;
                    ch1dc.ParameterIsEnabled = true;
                    ch2dc.ParameterIsEnabled = false;
                    ch3dc.ParameterIsEnabled = false;
                    ch4dc.ParameterIsEnabled = false;
                    ch5dc.ParameterIsEnabled = false;
                }
                //m=6 
                else if (l == 6)
                {
                    channel0.ParameterIsEnabled = true;
                    channel1.ParameterIsEnabled = true;
                    channel2.ParameterIsEnabled = true;
                    channel3.ParameterIsEnabled = false;
                    channel4.ParameterIsEnabled = false;
                    channel5.ParameterIsEnabled = false;
                    finalnco1.ParameterIsEnabled = true;
                    finalnco2.ParameterIsEnabled = false;
                    ch0gain.ParameterIsEnabled = true;
                    ch1gain.ParameterIsEnabled = true;
                    ch2gain.ParameterIsEnabled = true;
                    ch3gain.ParameterIsEnabled = false;
                    ch4gain.ParameterIsEnabled = false;
                    ch5gain.ParameterIsEnabled = false;
                    ch0dc.ParameterIsEnabled = true;
                    ch1dc.ParameterIsEnabled = true;
                    ch2dc.ParameterIsEnabled = true;
                    ch3dc.ParameterIsEnabled = false;
                    ch4dc.ParameterIsEnabled = false;
                    ch5dc.ParameterIsEnabled = false;
                }
            }
            else
            {
                if (l == 1)
                {
                    channel0.ParameterIsEnabled = false;
                    channel1.ParameterIsEnabled = false;
                    channel2.ParameterIsEnabled = false;
                    channel3.ParameterIsEnabled = false;
                    channel4.ParameterIsEnabled = false;
                    channel5.ParameterIsEnabled = false;
                    finalnco1.ParameterIsEnabled = false;
                    finalnco2.ParameterIsEnabled = false;
                    ch0gain.ParameterIsEnabled = false;
                    ch1gain.ParameterIsEnabled = false;
                    ch2gain.ParameterIsEnabled = false;
                    ch3gain.ParameterIsEnabled = false;
                    ch4gain.ParameterIsEnabled = false;
                    ch5gain.ParameterIsEnabled = false;
                    ch0dc.ParameterIsEnabled = false;
                    ch1dc.ParameterIsEnabled = false;
                    ch2dc.ParameterIsEnabled = false;
                    ch3dc.ParameterIsEnabled = false;
                    ch4dc.ParameterIsEnabled = false;
                    ch5dc.ParameterIsEnabled = false;
                }
                else if (l == 2)
                {
                    if (channelInterp.ParameterValue == 1)
                    {
                        channel0.ParameterIsEnabled = false;
                        channel3.ParameterIsEnabled = false;
                        finalnco1.ParameterIsEnabled = false;
                        finalnco2.ParameterIsEnabled = false;
                        ch0gain.ParameterIsEnabled = false;
                        ch3gain.ParameterIsEnabled = false;
                        ch0dc.ParameterIsEnabled = false;
                        ch3dc.ParameterIsEnabled = false;
                    }
                    else
                    {
                        channel0.ParameterIsEnabled = true;
                        channel3.ParameterIsEnabled = true;
                        finalnco1.ParameterIsEnabled = true;
                        finalnco2.ParameterIsEnabled = true;
                        ch0gain.ParameterIsEnabled = true;
                        ch3gain.ParameterIsEnabled = true;
                        ch0dc.ParameterIsEnabled = true;
                        ch3dc.ParameterIsEnabled = true;
                    }
                    // This check runs after the channel interpolation branch and overrides the NCO
                    // flags set there. With datapath interpolation 1, both NCOs end up disabled
                    // even when channel interpolation enabled them.
                    if (datapathInterp.ParameterValue == 1)
                    {
                        finalnco1.ParameterIsEnabled = false;
                        finalnco2.ParameterIsEnabled = false;
                    }
                    else
                    {
                        finalnco1.ParameterIsEnabled = true;
                        finalnco2.ParameterIsEnabled = true;
                    }
                    channel1.ParameterIsEnabled = false;
                    channel2.ParameterIsEnabled = false;
                    channel4.ParameterIsEnabled = false;
                    channel5.ParameterIsEnabled = false;
                    ch1gain.ParameterIsEnabled = false;
                    ch2gain.ParameterIsEnabled = false;
                    ch4gain.ParameterIsEnabled = false;
                    ch5gain.ParameterIsEnabled = false;
                    ch1dc.ParameterIsEnabled = false;
                    ch2dc.ParameterIsEnabled = false;
                    ch4dc.ParameterIsEnabled = false;
                    ch5dc.ParameterIsEnabled = false;
                }
                //m=4
                else if (l == 4)
                {
                    channel0.ParameterIsEnabled = true;
                    channel1.ParameterIsEnabled = true;
                    channel2.ParameterIsEnabled = false;
                    channel3.ParameterIsEnabled = true;
                    channel4.ParameterIsEnabled = true;
                    channel5.ParameterIsEnabled = false;
                    finalnco1.ParameterIsEnabled = true;
                    finalnco2.ParameterIsEnabled = true;
                    ch0gain.ParameterIsEnabled = true;
                    ch1gain.ParameterIsEnabled = true;
                    ch2gain.ParameterIsEnabled = false;
                    ch3gain.ParameterIsEnabled = true;
                    ch4gain.ParameterIsEnabled = true;
                    ch5gain.ParameterIsEnabled = false;
                    ch0dc.ParameterIsEnabled = true;
                    ch1dc.ParameterIsEnabled = true;
                    ch2dc.ParameterIsEnabled = false;
                    ch3dc.ParameterIsEnabled = true;
                    ch4dc.ParameterIsEnabled = true;
                    ch5dc.ParameterIsEnabled = false;
                }
                //m=6 
                else if (l == 6)
                {
                    channel0.ParameterIsEnabled = true;
                    channel1.ParameterIsEnabled = true;
                    channel2.ParameterIsEnabled = true;
                    channel3.ParameterIsEnabled = true;
                    channel4.ParameterIsEnabled = true;
                    channel5.ParameterIsEnabled = true;
                    finalnco1.ParameterIsEnabled = true;
                    finalnco2.ParameterIsEnabled = true;
                    ch0gain.ParameterIsEnabled = true;
                    ch1gain.ParameterIsEnabled = true;
                    ch2gain.ParameterIsEnabled = true;
                    ch3gain.ParameterIsEnabled = true;
                    ch4gain.ParameterIsEnabled = true;
                    ch5gain.ParameterIsEnabled = true;
                    ch0dc.ParameterIsEnabled = true;
                    ch1dc.ParameterIsEnabled = true;
                    ch2dc.ParameterIsEnabled = true;
                    ch3dc.ParameterIsEnabled = true;
                    ch4dc.ParameterIsEnabled = true;
                    ch5dc.ParameterIsEnabled = true;
                }
            }
            // M_NAME, L_NAME and NP_NAME have just changed, so the lane rate must be recomputed
            // from them.
            CalculateLaneRate();
        }

        /// <summary>
        /// SYSREF clock = input data rate / (32 * S). For example, 1e9 with S_NAME 1 gives
        /// 31250000. It must run after S_NAME is final.
        /// </summary>
        private void CalculateSysrefClk()
        {
            var inputRate = this.wizardParameters.GetDeviceParameterViewModel<decimal>("SetupInputDataRate").ParameterValue;
            var s = this.wizardParameters.GetDeviceParameterViewModel<int>("S_NAME").ParameterValue;
            var sysrefclk = Convert.ToDouble(inputRate) / (32 * s);
            SetParamterValue("SetupSysrefClk", sysrefclk);
        }

        /// <summary>
        /// Computes DAC clock = input rate * channel interpolation * datapath interpolation and
        /// always writes it, even when it is flagged invalid. For example, 1e9 * 2 * 6 = 12e9 lies
        /// inside (8.7e9, 12.5e9) and passes with HMC7044. 5e9 falls between 4.35e9 and 6.25e9 and
        /// also passes. 7e9 fails unless a DC test mode is active.
        /// </summary>
        private void CalculateDACCLK()
        {
            double[] jesdrange = new double[] { 0.1, 2.9, 4.17, 4.35, 6.25, 8.7, 12.5 };  //unit:G

            var setupChannelInterp = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupChannelInterp");
            var setupDatapathInterp = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupDatapathInterp");
            var inputDataRate = this.wizardParameters.GetDeviceParameterViewModel<decimal>("SetupInputDataRate");
            var isEnablePLL = this.wizardParameters.GetDeviceParameterViewModel<bool>("SetupEnablePLL");

            double dacclock = 0;
            dacclock = Convert.ToDouble(inputDataRate.ParameterValue * setupChannelInterp.ParameterValue * setupDatapathInterp.ParameterValue);
            var changeDACSource = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupDacClkSourceFMC").ParameterValue;
            // This local reads the direct clock source parameter and hides the preState field
            // within this method.
            var preState = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupDirClkSourceFMC").ParameterValue;
            var dacclkmodel = this.wizardParameters.GetDeviceParameterViewModel<decimal>("SetupDACCLK");
            var dcTestMode = this.wizardParameters.GetDeviceParameterViewModel<int>("DCTestModeOptions").ParameterValue;
            // Clearing first means each run shows only the error from the current values.
            dacclkmodel.Validation.ClearErrors(dacclkmodel);
            if (changeDACSource == HMC7044)
            {
                // Open intervals: exact endpoints such as 2.9e9 fail. Element 0 of the array takes
                // no part in the check.
                if ((dacclock > jesdrange[1] * 1E9 && dacclock < jesdrange[2] * 1E9) || (dacclock > jesdrange[3] * 1E9 && dacclock < jesdrange[4] * 1E9)
                    || (dacclock > jesdrange[5] * 1E9 && dacclock < jesdrange[6] * 1E9))
                {
                    dacclkmodel.Validation.ClearErrors(dacclkmodel);
                }
                else
                {
                    if (dcTestMode == 0)
                    {
                        dacclkmodel.Validation.AddError(dacclkmodel, "ParameterValue",
                            ValidationMessageCode.InvalidParameterNumericType, String.Format("Invalid DAC clock. Use direct clock or change DAC clock. Valid ranges are (GHz) [{0:F1}, {1:F1}], [{2:F1}, {3:F1}] or [{4:F1}, {5:F1}]",
                        jesdrange[1], jesdrange[2], jesdrange[3], jesdrange[4], jesdrange[5], jesdrange[6]));
                    }
                }
            }
            else if (preState == ON_BOARD_CYSTAL)
            {
                // With the external source and direct source 0, only 2.9e9 to 3.2e9 inclusive is
                // accepted. Errors are suppressed whenever DC test mode is active.
                if (dacclock >= 2.9 * 1E9 && dcTestMode == 0 && dacclock <= 3.2 * 1E9)
                {


                }
                else
                {
                    if (dcTestMode == 0)
                    {
                        dacclkmodel.Validation.AddError(dacclkmodel, "ParameterValue",
                            ValidationMessageCode.InvalidParameterRange, "When using HMC7044 as direct clock source, only DAC frequency between 2.9GHz to 3.2GHz is allowed.");
                    }

                }
            }
            SetParamterValue("SetupDACCLK", dacclock);
        }

        /// <summary>
        /// Lane rate = M / L * NP * 1.25 * input rate, computed in double. For example, M 4, L 8,
        /// NP 16 and input 1e9 give 0.5 * 16 * 1.25e9 = 10e9.
        /// </summary>
        private void CalculateLaneRate()
        {
            var inputRate = this.wizardParameters.GetDeviceParameterViewModel<decimal>("SetupInputDataRate");
            var m = this.wizardParameters.GetDeviceParameterViewModel<int>("M_NAME").ParameterValue;
            var l = this.wizardParameters.GetDeviceParameterViewModel<int>("L_NAME").ParameterValue;
            var np = this.wizardParameters.GetDeviceParameterViewModel<int>("NP_NAME").ParameterValue;
            double laneRate = 0;
            laneRate = Convert.ToDouble((double)m / l * np * 1.25 * Convert.ToDouble(inputRate.ParameterValue));
            SetParamterValue("SetupLaneRate", laneRate);
        }

        /// <summary>
        /// Looks up the row matching all four selections in the full table and derives the maximum
        /// input data rate from it. It then always reruns CalculateDACCLK, so every data range
        /// update also revalidates the DAC clock.
        /// </summary>
        private void CalculateDataRange()
        {
            var setupLinkMode = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupLinkMode");
            var setupJESDmode = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupJESDmode");
            var setupChannelInterp = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupChannelInterp");
            var setupDatapathInterp = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupDatapathInterp");
            string linkModeValue = setupLinkMode.ParameterValue.ToString();
            string JESDmode = setupJESDmode.ParameterValue.ToString();
            string channelInterp = setupChannelInterp.ParameterValue.ToString();
            string datapathInterp = setupDatapathInterp.ParameterValue.ToString();

            // The conditions have no space before "and". The filter helper must accept this exact
            // form.
            string linkModeString = "c13='" + linkModeValue + "'and c10='" + JESDmode + "'and c11='" + channelInterp + "'and c12='" + datapathInterp + "'";
            try
            {
                tableResult5 = txt.selectTableWithConditions(tableTxt, linkModeString);
            }
            catch (InvalidOperationException ex)
            {
                // Surfaces filter failures as a new InvalidOperationException that carries only
                // the original message.
                throw new InvalidOperationException(ex.Message);
            }

            // The reference check only continues when the filter returned a different table
            // instance from the full table; when no row matches, the filter returns the full table itself.
            if (tableResult5 != tableTxt)
            {

                var maxRate = Convert.ToInt32(tableResult5.Rows[0][0]);
                double setupMaxDataRate = 0;

                // Column 0 of the matched row, scaled by 1e6 and divided by the total
                // interpolation. For example, 12000 with interpolations 2 and 6 gives 12000e6 / 12
                // = 1e9.
                setupMaxDataRate = maxRate * 1E6 / (setupChannelInterp.ParameterValue * setupDatapathInterp.ParameterValue);

                SetParamterValue("SetupMaxDataRate", setupMaxDataRate);
            }
            CalculateDACCLK();
        }

        /// <summary>
        /// Derives the PLL dividers from the DAC clock and the snapshot DAC reference. The DAC
        /// clock is scaled into a band: by 3 for (2.9e9, 4.17e9), by 2 for (4.35e9, 6.25e9), and
        /// unchanged for (8.7e9, 12.5e9). Then M = ceil(ref / 500e6) and N = scaled clock * M /
        /// (ref * 8). Example: ref 122880000 gives M 1, and a DAC clock of 11.79648e9 gives N =
        /// 11.79648e9 / 983.04e6 = 12 exactly. A DAC clock of 3e9 gives 9e9 / 983.04e6 ≈ 9.155,
        /// which is fractional.
        /// </summary>
        private void CalculateMNdividers()
        {
            double[] jesdrange = new double[] { 2.9, 4.17, 4.35, 6.25, 8.7, 12.5 };
            double realdac = 0;
            int divisor = 0;
            double realratio = 0;
            // Read through the wizard parameter wrapper, so it sees the value CalculateDACCLK last
            // wrote.
            var finalDacClk = (double)this.wizardParameters.GetWizardParameter("SetupDACCLK").GetParameterValue<decimal>();
            // Taken from the snapshot, not the live parameters. Before the first
            // ParameterDataChanged it is 0.
            var refClkIn = this.hmc7044clks.dacRefInClock;
            var en_pllparameter = this.wizardParameters.GetDeviceParameterViewModel<bool>("SetupEnablePLL");
            var refclk = this.wizardParameters.GetDeviceParameterViewModel<decimal>("SetupRealRefClk");
            var finaldivisor = this.wizardParameters.GetDeviceParameterViewModel<int>("SetupDivisor_N");
            finaldivisor.Validation.ClearErrors(finaldivisor);
            var dctestmode = this.wizardParameters.GetDeviceParameterViewModel<int>("DCTestModeOptions").ParameterValue;

            // A DAC clock outside all three open bands leaves realdac at 0. The ratio is then 0,
            // an integer, so M and N are written with N 0, and SetupRealRefClk falls back to
            // 122880000 below.
            if (finalDacClk > jesdrange[0] * 1E9 && finalDacClk < jesdrange[1] * 1E9)
            {
                realdac = 3 * finalDacClk;
            }
            else if ((finalDacClk > jesdrange[2] * 1E9 && finalDacClk < jesdrange[3] * 1E9))
            {
                realdac = 2 * finalDacClk;
            }
            else if ((finalDacClk > jesdrange[4] * 1E9 && finalDacClk < jesdrange[5] * 1E9))
            {
                realdac = finalDacClk;
            }

            divisor = (int)Math.Ceiling(refClkIn / 500000000);
            realratio = realdac * divisor / (refClkIn * 8);
            // The error is added only when the ratio is fractional, no DC test mode is active and
            // the snapshot DAC reference is 0 or feeds the enabled DAC PLL. In every other case the
            // dividers are written, and N is truncated toward zero.
            if (realratio != (int)realratio && dctestmode == 0 && (this.hmc7044clks.dacRefInClock == 0 || en_pllparameter.ParameterValue))
            {
                // In the error case the divider parameters keep their previous values.
                finaldivisor.Validation.AddError(finaldivisor, "ParameterValue",
                    ValidationMessageCode.InvalidParameterNumericType, "The DAC PLL reference clock frequency is not an integer multiple of the DAC clock frequency." +
                    "Select a different reference clock.");
            }
            else
            {

                ((DeviceParameterViewModel<int>)divisor_m_name.ParameterViewModel).ParameterValue = divisor;
                ((DeviceParameterViewModel<int>)divisor_n_name.ParameterViewModel).ParameterValue = (int)realratio;
            }
            // The actual reference is reported only when the PLL is on and the DAC clock fell
            // inside a band. Otherwise the fixed 122880000 is written.
            if (en_pllparameter.ParameterValue && realdac != 0)
            {
                SetParamterValue("SetupRealRefClk", refClkIn);
            }
            else
            {
                SetParamterValue("SetupRealRefClk", 122880000);
            }
        }

        /// <summary>
        /// Value type: each retrieveHmcClock call builds a fresh copy, and assigning it to the
        /// field replaces the whole snapshot at once.
        /// </summary>
        struct hmcClocks
        {
            /// <summary>
            /// HMC reference input frequency from the reference choice. It is an int, so choices
            /// and free-entry values are held as whole numbers.
            /// </summary>
            public int hmcRefInClock;
            /// <summary>
            /// DAC reference frequency. It may be the DAC clock itself, a board reference multiple,
            /// a free-entry value, or 0 when DC test mode is active with the external source.
            /// </summary>
            public double dacRefInClock;
            /// <summary>
            /// Either HMC7044 (0) or SMA_J42 (1), after normalisation in retrieveHmcClock.
            /// </summary>
            public int dacDirClkSource;
            /// <summary>
            /// 0 when the reference source parameter is 0, otherwise 1.
            /// </summary>
            public int hmcRefInSource;

        }
    }
}
