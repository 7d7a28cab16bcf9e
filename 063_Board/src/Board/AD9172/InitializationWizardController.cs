/*
 * Drives a setup wizard for a DAC evaluation board. It loads a per-device mode table from a text
 * file, narrows it stage by stage by link mode, JESD mode, channel interpolation and datapath
 * interpolation, and turns the surviving rows into link and clock values. Initialize caches
 * parameter view models, reads the table and runs the whole chain once, and ParameterDataChanged
 * reruns it when an input changes. The stages hand their results to each other through the
 * tableResult fields, so each one relies on the stage before it having run with the current
 * values. Derived values go back into wizard parameters, and ExecuteWizardAction commits selected
 * ones and runs the board setup sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI.Services;
using DortaTor.Csa.Validation.ViewModels;
using Board.AD9172.Sequences;
using static DortaTor.Csa.Evaluation.WizardExtensions;

namespace Board.AD9172
{
    /// <summary>
    /// Implements the wizard controller callbacks. Initialize must run before any other member,
    /// because it fills wizardParameters, the cached parameter fields and the loaded table that
    /// every calculation reads.
    /// </summary>
    public class InitializationWizardController : IWizardController
    {
        /// <summary>
        /// Converter shared by every stage. It loads the mode file into a DataTable and also runs
        /// each filter condition against a table.
        /// </summary>
        TextToDataTable.ConvertToTable txt = new TextToDataTable.ConvertToTable();
        /// <summary>
        /// Holds a bare file name until Initialize, which may replace it with another device's file
        /// and then prefixes it with the plugin directory.
        /// </summary>
        string filepath = "AD9172_R2_Modes.txt";
        //Data Table Definitions
        System.Data.DataTable tableTxt = new System.Data.DataTable();
        /// <summary>
        /// Filter chain: tableResult1 holds the rows of tableTxt matching the link mode (c13), and
        /// tableResult2 narrows those by JESD mode (c10). tableResult3 narrows by channel
        /// interpolation (c11) and tableResult4 by datapath interpolation (c12). tableResult5 is a
        /// separate selection from the full table on all four columns at once.
        /// </summary>
        System.Data.DataTable tableResult1 = new System.Data.DataTable();
        System.Data.DataTable tableResult2 = new System.Data.DataTable();
        System.Data.DataTable tableResult3 = new System.Data.DataTable();
        System.Data.DataTable tableResult4 = new System.Data.DataTable();
        System.Data.DataTable tableResult5 = new System.Data.DataTable();
        /// <summary>
        /// Flattened list of every parameter from every wizard step, built once in Initialize. All
        /// lookups by id in this class go through it.
        /// </summary>
        public List<WizardStepParameterViewModel> wizardParameters;
        /// <summary>
        /// References cached in Initialize so DisplaySerdesParameter can write the link values
        /// without searching the list again.
        /// </summary>
        private WizardStepParameterViewModel m_name, l_name, s_name, f_name, k_name, n_name, np_name;
        private WizardStepParameterViewModel dacclk, lanerate, maxdatarate;
        private WizardStepParameterViewModel divisor_m_name, divisor_n_name;
        /// <summary>
        /// Prepares the controller for a wizard, then computes every derived value once so the
        /// wizard opens in a consistent state.
        /// </summary>
        public void Initialize(WizardViewModel wizard)
        {
            // SelectMany flattens the per-step parameter lists into one list. A parameter id
            // therefore has to be unique across all steps, or First below returns whichever match
            // comes first.
            wizardParameters = wizard.Steps.SelectMany(s => s.Parameters).ToList();

            // The device must be an IObjectNode, because its name selects the mode file and its
            // plugin directory locates that file.
            var node = wizard.Device as IObjectNode;
            if (node == null)
            {
                throw new InvalidOperationException("Device does not implement IObjectNode, so it cannot be used to find lookup table file path.");
            }
            // Contains is case-sensitive, and AD9173 is tested before AD9171. Any name matching
            // neither keeps the default AD9172 file name.
            if (node.Name.Contains("AD9173"))
            {
                filepath = "AD9173_R2_Modes.txt";
            }
            else if (node.Name.Contains("AD9171"))
            {
                filepath = "AD9171_R2_Modes.txt";
            }
            // Combines the plugin directory with the chosen file name. For a device named like
            // "AD9171-…" this yields "<AD9172 plugin dir>\AD9171_R2_Modes.txt".
            filepath = Path.Combine(node.GetPluginDir("AD9172"), filepath);

            // First throws InvalidOperationException if the wizard definition lacks any of these
            // ids, so every one of them must exist for Initialize to succeed.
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
            // The order matters: each filter reads the table the previous step produced, and each
            // SetTips step may change the value the next filter uses. The chain reads the table,
            // then link mode, JESD mode, channel interpolation and datapath interpolation, then
            // the dependent clocks.
            ReadTable();
            LookupTableBasedLinkMode();
            SetTipsForJESDmode();
            LookupTableBasedJESDmode();
            // Fills the link parameters from the first row matching link mode and JESD mode. This
            // has to happen before CalculateLaneRate, which reads those parameters.
            DisplaySerdesParameter(tableResult2);
            SetTipsForChannelInterp();
            CalculateLaneRate();
            LookupTableBasedChannelInterp();
            SetTipsForDatapathInterp();
            LookupTableBasedDatapathInterp();
            // Rewrites the link parameters from the fully narrowed table, so the final values
            // reflect all four selections.
            DisplaySerdesParameter(tableResult4);
            CalculateDataRange();
            SetupDCTestMode();
            CalculateSysrefClk();
            // Runs last because it reads SetupDACCLK, which the calculation steps above have just
            // written.
            CalculateMNdividers();
        }

        public void Dispose(WizardViewModel wizard)
        {

        }

        /// <summary>
        /// Called for each changed parameter. Only the ids listed in the switch trigger any work,
        /// and any other id is ignored.
        /// </summary>
        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
            double[] ProhibitedRange = { 0.1, 2.9, 4.17, 4.35, 6.25, 8.7, 12.5 };
            DeviceParameterViewModel<decimal> connectOut = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupDesiredClk");
            DeviceParameterViewModel<int> connectChannel = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannelInterp");
            DeviceParameterViewModel<int> connectDatapath = wizardParameters.GetDeviceParameterViewModel<int>("SetupDatapathInterp");
            DeviceParameterViewModel<decimal> connectDataRate = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupInputDataRate");
            DeviceParameterViewModel<bool> connectEnablePLL = wizardParameters.GetDeviceParameterViewModel<bool>("SetupEnablePLL");
            double connectDACCLK = Convert.ToDouble(connectDataRate.ParameterValue * connectChannel.ParameterValue * connectDatapath.ParameterValue);

            switch (parameter.Id)
            {
                // PLL --
                case "SetupEnablePLL":
                    {
                        // Enables the desired reference clock input exactly when the PLL checkbox
                        // is set, then recomputes the dividers for the new state.
                        bool status = parameter.IsEnabled;
                        if (connectEnablePLL.ParameterValue == true)
                        {
                            connectOut.ParameterIsEnabled = true;
                        }
                        else
                        {
                            connectOut.ParameterIsEnabled = false;
                        }
                        CalculateMNdividers();
                        break;
                    }
                case "SetupDesiredClk":
                    {
                        // Tests whether the PLL option is available (ParameterIsEnabled), not
                        // whether it is checked. When it is unavailable, the real reference clock
                        // is reset to 0.
                        if (connectEnablePLL.ParameterIsEnabled)
                        {
                            CalculateMNdividers();
                        }
                        else
                        {
                            SetParamterValue("SetupRealRefClk", 0);
                        }
                        break;
                    }
                //-------- Update output data rate ---------------
                case "SetupLinkMode":
                // Any change to a mode or rate input reruns the filter chain and all dependent
                // calculations in dependency order. In this path the link parameters come from
                // tableResult2, the first row matching link mode and JESD mode.
                case "SetupJESDmode":
                case "SetupChannelInterp":
                case "SetupDatapathInterp":
                case "SetupInputDataRate":
                case "SetupDACCLK":
                case "SetupSubclass":
                    {
                        LookupTableBasedLinkMode();
                        SetTipsForJESDmode();
                        LookupTableBasedJESDmode();
                        DisplaySerdesParameter(tableResult2);
                        SetTipsForChannelInterp();
                        LookupTableBasedChannelInterp();
                        SetTipsForDatapathInterp();
                        LookupTableBasedDatapathInterp();
                        CalculateDataRange();
                        // CalculateDACCLK runs before CalculateLaneRate and CalculateMNdividers,
                        // because the divider calculation reads the DAC clock it writes.
                        CalculateDACCLK();
                        CalculateLaneRate();
                        DeviceParameterViewModel<int> SubClass = wizardParameters.GetDeviceParameterViewModel<int>("SetupSubclass");
                        DeviceParameterViewModel<int> Sysrefmode = wizardParameters.GetDeviceParameterViewModel<int>("SetupSysrefSource");
                        // The SYSREF source choice is available only for subclass 1. It is
                        // disabled for every other subclass value.
                        if (SubClass.ParameterValue == 1)
                        {
                            Sysrefmode.ParameterIsEnabled = true;
                        }
                        else
                        {
                            Sysrefmode.ParameterIsEnabled = false;
                        }
                        CalculateSysrefClk();
                        SetupDCTestMode();
                        CalculateMNdividers();
                        break;
                    }
            }
        }
        /// <summary>
        /// Performs no validation, so every step is accepted.
        /// </summary>
        public bool ValidateStep(WizardStepViewModel step)
        {
            return true;
        }

        /// <summary>
        /// Returning null supplies no custom control for any step.
        /// </summary>
        public object StepControl(WizardStepViewModel step)
        {
            return null;
        }

        /// <summary>
        /// Runs the board setup sequence. It returns true only if a sequence with that name exists
        /// and has the AD9172_EBZBoardSetupSequence type, otherwise false with nothing committed.
        /// </summary>
        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            if (wizard.Device.Sequences.TryGetSequence("AD9172-EBZSetup", out DeviceSequenceTransaction sequence))
            {
                if (sequence is AD9172_EBZBoardSetupSequence setup)
                {
                    // Gives the sequence this controller and the device as its context before
                    // anything executes.
                    setup.controller = this;
                    setup.Context = wizard.Device;
                    // Commits the pending writes of the computed clocks, the PLL settings and the
                    // link parameters before the sequence runs.
                    wizardParameters.GetWizardParameter("SetupDACCLK").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("SetupLaneRate").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("SetupEnablePLL").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("SetupRealRefClk").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("SetupSysrefClk").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("SetupSysrefSource").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("M_NAME").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("L_NAME").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("S_NAME").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("F_NAME").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("K_NAME").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("N_NAME").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("NP_NAME").ParameterViewModel.CommitDeferredWrite();

                    // The wait cursor is shown while the command executes and is restored when the
                    // using block ends, whether or not TryThrow raises.
                    using (new WaitCursor())
                    {
                        setup.Command.Execute(null);
                        setup.TryThrow();
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Writes a double into a decimal parameter. Convert.ToDecimal throws OverflowException for
        /// NaN, infinity or values beyond decimal range, so callers must supply finite values.
        /// </summary>
        public void SetParamterValue(string name, double value)
        {
            DeviceParameterViewModel<decimal> myparameter = wizardParameters.GetDeviceParameterViewModel<decimal>(name);

            myparameter.ParameterValue = Convert.ToDecimal(value);
        }

        /// <summary>
        /// Enables the six per-channel DC value inputs only while the DC test mode checkbox is set,
        /// and disables them otherwise.
        /// </summary>
        private void SetupDCTestMode()
        {
            DeviceParameterViewModel<bool> DCtestmode = wizardParameters.GetDeviceParameterViewModel<bool>("SetupDCTestModeEn");
            DeviceParameterViewModel<int> Channel0DCI = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel0DC");
            DeviceParameterViewModel<int> Channel1DCI = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel1DC");
            DeviceParameterViewModel<int> Channel2DCI = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel2DC");
            DeviceParameterViewModel<int> Channel3DCI = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel3DC");
            DeviceParameterViewModel<int> Channel4DCI = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel4DC");
            DeviceParameterViewModel<int> Channel5DCI = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel5DC");
            if (DCtestmode.ParameterValue == true)
            {
                Channel0DCI.ParameterIsEnabled = true;
                Channel1DCI.ParameterIsEnabled = true;
                Channel2DCI.ParameterIsEnabled = true;
                Channel3DCI.ParameterIsEnabled = true;
                Channel4DCI.ParameterIsEnabled = true;
                Channel5DCI.ParameterIsEnabled = true;
            }
            else
            {
                Channel0DCI.ParameterIsEnabled = false;
                Channel1DCI.ParameterIsEnabled = false;
                Channel2DCI.ParameterIsEnabled = false;
                Channel3DCI.ParameterIsEnabled = false;
                Channel4DCI.ParameterIsEnabled = false;
                Channel5DCI.ParameterIsEnabled = false;
            }
        }

        //-----------------------------------------------------
        private void ReadTable()
        {
            // Loads the whole mode file into tableTxt. Every later selection starts from this
            // table.
            tableTxt = txt.convertToDataTable(filepath);
        }
        //-----------------------------------------------------
        private void LookupTableBasedLinkMode()
        {
            // Keeps the rows whose c13 column equals the current link mode, with the value quoted
            // as a string, e.g. link mode 1 gives the condition "c13='1'".
            DeviceParameterViewModel<int> connectEnable = wizardParameters.GetDeviceParameterViewModel<int>("SetupLinkMode");

            string condition1 = connectEnable.ParameterValue.ToString();
            string condition = "c13='" + condition1 + "'";
            tableResult1 = txt.selectTableWithConditions(tableTxt, condition);
            int temp_int = tableResult1.Rows.Count;
        }
        //-----------------------------------------------------
        private void SetTipsForJESDmode()
        {
            // Restricts the JESD mode choices to the c10 values present in the link-mode rows. If
            // the current value is not among them, it is reset to the smallest allowed value.
            var jesdMode = wizardParameters.GetDeviceParameterViewModel<int>("SetupJESDmode");
            // The cast yields null if the validator is not an EnumerationValidationViewModel<int>,
            // and the filter assignment below then throws NullReferenceException.
            var valueValidation = jesdMode?.Validator as EnumerationValidationViewModel<int>;
            int n;
            var p = new System.Collections.Generic.List<int>();
            for (n = 0; n < tableResult1.Rows.Count; n++)
            {
                p.Add(Convert.ToInt32(tableResult1.Rows[n]["c10"]));
            }
            // Sorting puts the smallest value at p[0]. Duplicates from several rows are harmless
            // to Contains. An empty table makes p[0] throw ArgumentOutOfRangeException.
            p.Sort();

            int[] p1 = p.ToArray();
            int minimum = p[0];
            // The lambda captures the p1 array, so the choice list stays limited to these values
            // until this method runs again.
            valueValidation.ValueChoicesFilter = element => p1.Contains(element.Value);
            // Example: allowed values {4, 9, 10} with a current value of 7 set the JESD mode to 4,
            // and the next filter then uses 4.
            if (!p.Contains(jesdMode.ParameterValue))
            {
                jesdMode.ParameterValue = minimum;
            }
        }
        //-----------------------------------------------------
        private void LookupTableBasedJESDmode()
        {
            DeviceParameterViewModel<int> connectEnable = wizardParameters.GetDeviceParameterViewModel<int>("SetupJESDmode");
            string condition1 = connectEnable.ParameterValue.ToString();
            string condition = "c10='" + condition1 + "'";
            // Narrows the link-mode rows to those whose c10 equals the JESD mode. This is the
            // table that DisplaySerdesParameter and SetTipsForChannelInterp read.
            tableResult2 = txt.selectTableWithConditions(tableResult1, condition);
        }
        //-----------------------------------------------------
        private void SetTipsForChannelInterp()
        {
            // Same pattern for channel interpolation, using column c11 of tableResult2, with the
            // value reset to the smallest allowed one when it is not allowed.
            var InterpSetup = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannelInterp");
            var valueValidation = InterpSetup?.Validator as EnumerationValidationViewModel<int>;
            int n;
            var p = new System.Collections.Generic.List<int>();
            for (n = 0; n < tableResult2.Rows.Count; n++)
            {
                p.Add(Convert.ToInt32(tableResult2.Rows[n]["c11"]));
            }
            p.Sort();

            int[] p1 = p.ToArray();
            int minimum = p[0];
            valueValidation.ValueChoicesFilter = element => p1.Contains(element.Value);
            if (!p.Contains(InterpSetup.ParameterValue))
            {
                InterpSetup.ParameterValue = minimum;
            }
            // Recomputes the maximum data rate and DAC clock right away, because the interpolation
            // value may have just changed.
            CalculateDataRange();
        }
        //-----------------------------------------------------
        private void LookupTableBasedChannelInterp()
        {
            DeviceParameterViewModel<int> connectEnable = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannelInterp");
            string condition1 = connectEnable.ParameterValue.ToString();
            string condition = "c11='" + condition1 + "'";
            // Narrows by channel interpolation (c11). The datapath choices below are taken from
            // this result.
            tableResult3 = txt.selectTableWithConditions(tableResult2, condition);
        }
        //-----------------------------------------------------
        private void SetTipsForDatapathInterp()
        {
            // Same pattern for datapath interpolation, using column c12 of tableResult3.
            var DatapathInterpSetup = wizardParameters.GetDeviceParameterViewModel<int>("SetupDatapathInterp");
            var valueValidation = DatapathInterpSetup?.Validator as EnumerationValidationViewModel<int>;
            int n;
            var p = new System.Collections.Generic.List<int>();
            for (n = 0; n < tableResult3.Rows.Count; n++)
            {
                p.Add(Convert.ToInt32(tableResult3.Rows[n]["c12"]));
            }
            p.Sort();

            int[] p1 = p.ToArray();
            int minimum = p[0];
            valueValidation.ValueChoicesFilter = element => p1.Contains(element.Value);
            if (!p.Contains(DatapathInterpSetup.ParameterValue))
            {
                DatapathInterpSetup.ParameterValue = minimum;
            }
            CalculateDataRange();
        }
        //-----------------------------------------------------
        private void LookupTableBasedDatapathInterp()
        {
            DeviceParameterViewModel<int> connectEnable = wizardParameters.GetDeviceParameterViewModel<int>("SetupDatapathInterp");
            string condition1 = connectEnable.ParameterValue.ToString();
            string condition = "c12='" + condition1 + "'";
            // Result of all four filters. Initialize passes it to DisplaySerdesParameter.
            tableResult4 = txt.selectTableWithConditions(tableResult3, condition);
        }
        //-----------------------------------------------------
        private void DisplaySerdesParameter(System.Data.DataTable table)
        {
            int n;
            var p = new System.Collections.Generic.List<int>();
            // Requires at least one row and at least ten columns, and every cell must convert to
            // int. Otherwise Rows[0], p[9] or Convert.ToInt32 throws.
            for (n = 0; n < table.Columns.Count; n++)
            {
                p.Add(Convert.ToInt32(table.Rows[0][n]));
            }
            // Position mapping into the cached fields: column 3 goes to M_NAME, 4 to L_NAME, 5 to
            // S_NAME, 6 to F_NAME, 7 to K_NAME, 8 to N_NAME and 9 to NP_NAME. CalculateLaneRate
            // and CalculateSysrefClk then read these parameters back by id.
            int NP = p[3];
            int calculated_M = p[4];
            int calculated_L = p[5];
            int calculated_F = p[6];
            int calculated_S = p[7];
            int calculated_N = p[8];
            int calculated_HD = p[9];
            ((DeviceParameterViewModel<int>) m_name.ParameterViewModel).ParameterValue = NP;
            ((DeviceParameterViewModel<int>) l_name.ParameterViewModel).ParameterValue = calculated_M;
            ((DeviceParameterViewModel<int>) s_name.ParameterViewModel).ParameterValue = calculated_L;
            ((DeviceParameterViewModel<int>) f_name.ParameterViewModel).ParameterValue = calculated_F;
            ((DeviceParameterViewModel<int>) k_name.ParameterViewModel).ParameterValue = calculated_S;
            ((DeviceParameterViewModel<int>) n_name.ParameterViewModel).ParameterValue = calculated_N;
            ((DeviceParameterViewModel<int>) np_name.ParameterViewModel).ParameterValue = calculated_HD;
            DeviceParameterViewModel<int> connectMode = wizardParameters.GetDeviceParameterViewModel<int>("SetupLinkMode");
            DeviceParameterViewModel<int> connectChannelInterp = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannelInterp");
            DeviceParameterViewModel<int> connectDatapathInterp = wizardParameters.GetDeviceParameterViewModel<int>("SetupDatapathInterp");
            DeviceParameterViewModel<decimal> connectCH0Rate = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel0");
            DeviceParameterViewModel<decimal> connectCH1Rate = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel1");
            DeviceParameterViewModel<decimal> connectCH2Rate = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel2");
            DeviceParameterViewModel<decimal> connectCH3Rate = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel3");
            DeviceParameterViewModel<decimal> connectCH4Rate = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel4");
            DeviceParameterViewModel<decimal> connectCH5Rate = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel5");
            DeviceParameterViewModel<decimal> connectFinalNCO0Rate = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupFinalNCO0");
            DeviceParameterViewModel<decimal> connectFinalNCO1Rate = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupFinalNCO1");
            DeviceParameterViewModel<decimal> connectCH0Gain = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel0Gain");
            DeviceParameterViewModel<decimal> connectCH1Gain = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel1Gain");
            DeviceParameterViewModel<decimal> connectCH2Gain = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel2Gain");
            DeviceParameterViewModel<decimal> connectCH3Gain = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel3Gain");
            DeviceParameterViewModel<decimal> connectCH4Gain = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel4Gain");
            DeviceParameterViewModel<decimal> connectCH5Gain = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel5Gain");
            DeviceParameterViewModel<int> ConfigChannel0DCI = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel0DC");
            DeviceParameterViewModel<int> ConfigChannel1DCI = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel1DC");
            DeviceParameterViewModel<int> ConfigChannel2DCI = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel2DC");
            DeviceParameterViewModel<int> ConfigChannel3DCI = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel3DC");
            DeviceParameterViewModel<int> ConfigChannel4DCI = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel4DC");
            DeviceParameterViewModel<int> ConfigChannel5DCI = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel5DC");
            // Link mode 0 enables at most channels 0 to 2 and NCO 0, and any other link mode uses
            // the second set of rules. Column 3 values other than 1, 2, 4 or 6 match no branch and
            // leave every enable state unchanged.
            if (connectMode.ParameterValue == 0)
            {
                // A value of 1 disables every per-channel rate, gain and DC input and both final
                // NCOs.
                if (NP == 1)
                {
                    connectCH0Rate.ParameterIsEnabled = false;
                    connectCH1Rate.ParameterIsEnabled = false;
                    connectCH2Rate.ParameterIsEnabled = false;
                    connectCH3Rate.ParameterIsEnabled = false;
                    connectCH4Rate.ParameterIsEnabled = false;
                    connectCH5Rate.ParameterIsEnabled = false;
                    connectFinalNCO0Rate.ParameterIsEnabled = false;
                    connectFinalNCO1Rate.ParameterIsEnabled = false;
                    connectCH0Gain.ParameterIsEnabled = false;
                    connectCH1Gain.ParameterIsEnabled = false;
                    connectCH2Gain.ParameterIsEnabled = false;
                    connectCH3Gain.ParameterIsEnabled = false;
                    connectCH4Gain.ParameterIsEnabled = false;
                    connectCH5Gain.ParameterIsEnabled = false;
                    ConfigChannel0DCI.ParameterIsEnabled = false;
                    ConfigChannel1DCI.ParameterIsEnabled = false;
                    ConfigChannel2DCI.ParameterIsEnabled = false;
                    ConfigChannel3DCI.ParameterIsEnabled = false;
                    ConfigChannel4DCI.ParameterIsEnabled = false;
                    ConfigChannel5DCI.ParameterIsEnabled = false;
                }
                else if (NP == 2)
                {
                    // Channel 0 inputs are enabled only when channel interpolation is above 1, and
                    // final NCO 0 only when datapath interpolation is above 1. Channels 1 to 5 and
                    // NCO 1 stay disabled.
                    if (connectChannelInterp.ParameterValue == 1)
                    {
                        connectCH0Rate.ParameterIsEnabled = false;
                        connectCH0Gain.ParameterIsEnabled = false;
                        ConfigChannel0DCI.ParameterIsEnabled = false;
                    }
                    else
                    {
                        connectCH0Rate.ParameterIsEnabled = true;
                        connectCH0Gain.ParameterIsEnabled = true;
                        ConfigChannel0DCI.ParameterIsEnabled = true;
                    }
                    if (connectDatapathInterp.ParameterValue == 1)
                    {
                        connectFinalNCO0Rate.ParameterIsEnabled = false;
                    }
                    else
                    {
                        connectFinalNCO0Rate.ParameterIsEnabled = true;
                    }
                    connectCH1Rate.ParameterIsEnabled = false;
                    connectCH2Rate.ParameterIsEnabled = false;
                    connectCH3Rate.ParameterIsEnabled = false;
                    connectCH4Rate.ParameterIsEnabled = false;
                    connectCH5Rate.ParameterIsEnabled = false;
                    connectFinalNCO1Rate.ParameterIsEnabled = false;
                    connectCH1Gain.ParameterIsEnabled = false;
                    connectCH2Gain.ParameterIsEnabled = false;
                    connectCH3Gain.ParameterIsEnabled = false;
                    connectCH4Gain.ParameterIsEnabled = false;
                    connectCH5Gain.ParameterIsEnabled = false;
                    ConfigChannel1DCI.ParameterIsEnabled = false;
                    ConfigChannel2DCI.ParameterIsEnabled = false;
                    ConfigChannel3DCI.ParameterIsEnabled = false;
                    ConfigChannel4DCI.ParameterIsEnabled = false;
                    ConfigChannel5DCI.ParameterIsEnabled = false;
                }
                else if (NP == 4)
                {
                    connectCH0Rate.ParameterIsEnabled = true;
                    connectCH1Rate.ParameterIsEnabled = true;
                    connectCH2Rate.ParameterIsEnabled = false;
                    connectCH3Rate.ParameterIsEnabled = false;
                    connectCH4Rate.ParameterIsEnabled = false;
                    connectCH5Rate.ParameterIsEnabled = false;
                    connectFinalNCO0Rate.ParameterIsEnabled = true;
                    connectFinalNCO1Rate.ParameterIsEnabled = false;
                    connectCH0Gain.ParameterIsEnabled = true;
                    connectCH1Gain.ParameterIsEnabled = true;
                    connectCH2Gain.ParameterIsEnabled = false;
                    connectCH3Gain.ParameterIsEnabled = false;
                    connectCH4Gain.ParameterIsEnabled = false;
                    connectCH5Gain.ParameterIsEnabled = false;
                    ConfigChannel0DCI.ParameterIsEnabled = true;
                    ConfigChannel1DCI.ParameterIsEnabled = true;
                    ConfigChannel2DCI.ParameterIsEnabled = false;
                    ConfigChannel3DCI.ParameterIsEnabled = false;
                    ConfigChannel4DCI.ParameterIsEnabled = false;
                    ConfigChannel5DCI.ParameterIsEnabled = false;
                }
                else if (NP == 6)
                {
                    connectCH0Rate.ParameterIsEnabled = true;
                    connectCH1Rate.ParameterIsEnabled = true;
                    connectCH2Rate.ParameterIsEnabled = true;
                    connectCH3Rate.ParameterIsEnabled = false;
                    connectCH4Rate.ParameterIsEnabled = false;
                    connectCH5Rate.ParameterIsEnabled = false;
                    connectFinalNCO0Rate.ParameterIsEnabled = true;
                    connectFinalNCO1Rate.ParameterIsEnabled = false;
                    connectCH0Gain.ParameterIsEnabled = true;
                    connectCH1Gain.ParameterIsEnabled = true;
                    connectCH2Gain.ParameterIsEnabled = true;
                    connectCH3Gain.ParameterIsEnabled = false;
                    connectCH4Gain.ParameterIsEnabled = false;
                    connectCH5Gain.ParameterIsEnabled = false;
                    ConfigChannel0DCI.ParameterIsEnabled = true;
                    ConfigChannel1DCI.ParameterIsEnabled = true;
                    ConfigChannel2DCI.ParameterIsEnabled = true;
                    ConfigChannel3DCI.ParameterIsEnabled = false;
                    ConfigChannel4DCI.ParameterIsEnabled = false;
                    ConfigChannel5DCI.ParameterIsEnabled = false;
                }
            }
            else
            {
                // For a nonzero link mode, the second group of channels starts at channel 3 and
                // uses NCO 1. The same column 3 values select how many channels are enabled.
                if (NP == 1)
                {
                    connectCH0Rate.ParameterIsEnabled = false;
                    connectCH1Rate.ParameterIsEnabled = false;
                    connectCH2Rate.ParameterIsEnabled = false;
                    connectCH3Rate.ParameterIsEnabled = false;
                    connectCH4Rate.ParameterIsEnabled = false;
                    connectCH5Rate.ParameterIsEnabled = false;
                    connectFinalNCO0Rate.ParameterIsEnabled = false;
                    connectFinalNCO1Rate.ParameterIsEnabled = false;
                    connectCH0Gain.ParameterIsEnabled = false;
                    connectCH1Gain.ParameterIsEnabled = false;
                    connectCH2Gain.ParameterIsEnabled = false;
                    connectCH3Gain.ParameterIsEnabled = false;
                    connectCH4Gain.ParameterIsEnabled = false;
                    connectCH5Gain.ParameterIsEnabled = false;
                    ConfigChannel0DCI.ParameterIsEnabled = false;
                    ConfigChannel1DCI.ParameterIsEnabled = false;
                    ConfigChannel2DCI.ParameterIsEnabled = false;
                    ConfigChannel3DCI.ParameterIsEnabled = false;
                    ConfigChannel4DCI.ParameterIsEnabled = false;
                    ConfigChannel5DCI.ParameterIsEnabled = false;
                }
                else if (NP == 2)
                {
                    // Channels 0 and 3 follow channel interpolation. Both NCOs follow datapath
                    // interpolation, which runs second and therefore overrides the NCO states set
                    // in this block.
                    if (connectChannelInterp.ParameterValue == 1)
                    {
                        connectCH0Rate.ParameterIsEnabled = false;
                        connectCH3Rate.ParameterIsEnabled = false;
                        connectFinalNCO0Rate.ParameterIsEnabled = false;
                        connectFinalNCO1Rate.ParameterIsEnabled = false;
                        connectCH0Gain.ParameterIsEnabled = false;
                        connectCH3Gain.ParameterIsEnabled = false;
                        ConfigChannel0DCI.ParameterIsEnabled = false;
                        ConfigChannel3DCI.ParameterIsEnabled = false;
                    }
                    else
                    {
                        connectCH0Rate.ParameterIsEnabled = true;
                        connectCH3Rate.ParameterIsEnabled = true;
                        connectFinalNCO0Rate.ParameterIsEnabled = true;
                        connectFinalNCO1Rate.ParameterIsEnabled = true;
                        connectCH0Gain.ParameterIsEnabled = true;
                        connectCH3Gain.ParameterIsEnabled = true;
                        ConfigChannel0DCI.ParameterIsEnabled = true;
                        ConfigChannel3DCI.ParameterIsEnabled = true;
                    }
                    if (connectDatapathInterp.ParameterValue == 1)
                    {
                        connectFinalNCO0Rate.ParameterIsEnabled = false;
                        connectFinalNCO1Rate.ParameterIsEnabled = false;
                    }
                    else
                    {
                        connectFinalNCO0Rate.ParameterIsEnabled = true;
                        connectFinalNCO1Rate.ParameterIsEnabled = true;
                    }
                    connectCH1Rate.ParameterIsEnabled = false;
                    connectCH2Rate.ParameterIsEnabled = false;
                    connectCH4Rate.ParameterIsEnabled = false;
                    connectCH5Rate.ParameterIsEnabled = false;

                    connectCH1Gain.ParameterIsEnabled = false;
                    connectCH2Gain.ParameterIsEnabled = false;
                    connectCH4Gain.ParameterIsEnabled = false;
                    connectCH5Gain.ParameterIsEnabled = false;

                    ConfigChannel1DCI.ParameterIsEnabled = false;
                    ConfigChannel2DCI.ParameterIsEnabled = false;
                    ConfigChannel4DCI.ParameterIsEnabled = false;
                    ConfigChannel5DCI.ParameterIsEnabled = false;
                }
                else if (NP == 4)
                {
                    connectCH0Rate.ParameterIsEnabled = true;
                    connectCH1Rate.ParameterIsEnabled = true;
                    connectCH2Rate.ParameterIsEnabled = false;
                    connectCH3Rate.ParameterIsEnabled = true;
                    connectCH4Rate.ParameterIsEnabled = true;
                    connectCH5Rate.ParameterIsEnabled = false;
                    connectFinalNCO0Rate.ParameterIsEnabled = true;
                    connectFinalNCO1Rate.ParameterIsEnabled = true;
                    connectCH0Gain.ParameterIsEnabled = true;
                    connectCH1Gain.ParameterIsEnabled = true;
                    connectCH2Gain.ParameterIsEnabled = false;
                    connectCH3Gain.ParameterIsEnabled = true;
                    connectCH4Gain.ParameterIsEnabled = true;
                    connectCH5Gain.ParameterIsEnabled = false;
                    ConfigChannel0DCI.ParameterIsEnabled = true;
                    ConfigChannel1DCI.ParameterIsEnabled = true;
                    ConfigChannel2DCI.ParameterIsEnabled = false;
                    ConfigChannel3DCI.ParameterIsEnabled = true;
                    ConfigChannel4DCI.ParameterIsEnabled = true;
                    ConfigChannel5DCI.ParameterIsEnabled = false;
                }
                else if (NP == 6)
                {
                    connectCH0Rate.ParameterIsEnabled = true;
                    connectCH1Rate.ParameterIsEnabled = true;
                    connectCH2Rate.ParameterIsEnabled = true;
                    connectCH3Rate.ParameterIsEnabled = true;
                    connectCH4Rate.ParameterIsEnabled = true;
                    connectCH5Rate.ParameterIsEnabled = true;
                    connectFinalNCO0Rate.ParameterIsEnabled = true;
                    connectFinalNCO1Rate.ParameterIsEnabled = true;
                    connectCH0Gain.ParameterIsEnabled = true;
                    connectCH1Gain.ParameterIsEnabled = true;
                    connectCH2Gain.ParameterIsEnabled = true;
                    connectCH3Gain.ParameterIsEnabled = true;
                    connectCH4Gain.ParameterIsEnabled = true;
                    connectCH5Gain.ParameterIsEnabled = true;
                    ConfigChannel0DCI.ParameterIsEnabled = true;
                    ConfigChannel1DCI.ParameterIsEnabled = true;
                    ConfigChannel2DCI.ParameterIsEnabled = true;
                    ConfigChannel3DCI.ParameterIsEnabled = true;
                    ConfigChannel4DCI.ParameterIsEnabled = true;
                    ConfigChannel5DCI.ParameterIsEnabled = true;
                }

            }
            // Recomputes the lane rate from the link parameters written above.
            CalculateLaneRate();
        }

        /// <summary>
        /// Sets the SYSREF clock to input data rate / (32 × S_NAME). Example: 1.5e9 with S_NAME 2
        /// gives 1.5e9 / 64 = 23,437,500.
        /// </summary>
        private void CalculateSysrefClk()
        {
            double dataRate = (double)wizardParameters.GetDeviceParameterViewModel<decimal>("SetupInputDataRate").ParameterValue;
            int setup_s = wizardParameters.GetDeviceParameterViewModel<int>("S_NAME").ParameterValue;

            // 32 * setup_s is integer arithmetic. If S_NAME is 0, the double division gives
            // infinity and SetParamterValue throws.
            SetParamterValue("SetupSysrefClk", dataRate / (32 * setup_s));
        }

        /// <summary>
        /// Sets the DAC clock to data rate × channel interpolation × datapath interpolation, and
        /// makes the PLL option available only inside certain clock bands.
        /// </summary>
        private void CalculateDACCLK()
        {
            double[] ProhibitedRange = { 0.1, 2.9, 4.17, 4.35, 6.25, 8.7, 12.5 };
            DeviceParameterViewModel<int> connectChannel = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannelInterp");
            DeviceParameterViewModel<int> connectDatapath = wizardParameters.GetDeviceParameterViewModel<int>("SetupDatapathInterp");
            DeviceParameterViewModel<decimal> connectDataRate = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupInputDataRate");
            DeviceParameterViewModel<bool> connectEnablePLL = wizardParameters.GetDeviceParameterViewModel<bool>("SetupEnablePLL");
            double temp_double = 0;
            temp_double = Convert.ToDouble(connectDataRate.ParameterValue * connectChannel.ParameterValue * connectDatapath.ParameterValue);
            // Only indices 1 to 6 are used, forming three open bands in Hz: (2.9e9, 4.17e9),
            // (4.35e9, 6.25e9) and (8.7e9, 12.5e9). Example: 1.5e9 × 2 × 2 = 6e9 lies in the
            // second band, so the PLL option is enabled.
            if (((temp_double > ProhibitedRange[1] * 1000000000) && (temp_double < ProhibitedRange[2] * 1000000000)) ||
                ((temp_double > ProhibitedRange[3] * 1000000000) && (temp_double < ProhibitedRange[4] * 1000000000)) ||
                ((temp_double > ProhibitedRange[5] * 1000000000) && (temp_double < ProhibitedRange[6] * 1000000000)))
            {
                connectEnablePLL.ParameterIsEnabled = true;
            }
            else
            {
                // Outside every band, the PLL option is disabled and also unchecked, so later code
                // that reads its value sees false.
                connectEnablePLL.ParameterIsEnabled = false;
                connectEnablePLL.ParameterValue = false;
            }
            SetParamterValue("SetupDACCLK", temp_double);
        }
        //-----------------------------------------------------
        private void CalculateLaneRate()
        {
            DeviceParameterViewModel<decimal> connectDataRate = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupInputDataRate");
            int setup_m = wizardParameters.GetDeviceParameterViewModel<int>("M_NAME").ParameterValue;
            int setup_l = wizardParameters.GetDeviceParameterViewModel<int>("L_NAME").ParameterValue;
            int setup_np = wizardParameters.GetDeviceParameterViewModel<int>("NP_NAME").ParameterValue;
            double temp_double = 0;
            // An L_NAME of 0 makes the quotient infinite or NaN, which SetParamterValue cannot
            // convert to decimal.
            temp_double = Convert.ToDouble((setup_m / (double)setup_l) * setup_np * 1.25 * (double)connectDataRate.ParameterValue);
            SetParamterValue("SetupLaneRate", temp_double);
        }

        /// <summary>
        /// Finds the rows matching all four selections in the full table and sets the maximum input
        /// data rate from column 0 of the first match, then recomputes the DAC clock.
        /// </summary>
        private void CalculateDataRange()
        {
            DeviceParameterViewModel<int> connectMode = wizardParameters.GetDeviceParameterViewModel<int>("SetupLinkMode");
            DeviceParameterViewModel<int> connectJESD = wizardParameters.GetDeviceParameterViewModel<int>("SetupJESDmode");
            DeviceParameterViewModel<int> connectChannelInterp = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannelInterp");
            DeviceParameterViewModel<int> connectDatapath = wizardParameters.GetDeviceParameterViewModel<int>("SetupDatapathInterp");
            // The clauses are joined with the text "and" and no leading space, so each clause ends
            // in a quote directly followed by "and". The result reads c13='…'and c10='…'and
            // c11='…'and c12='…'.
            string condition = "c13='" + connectMode.ParameterValue.ToString() + "'" + "and c10='" + connectJESD.ParameterValue.ToString() + "'"
                + "and c11='" + connectChannelInterp.ParameterValue.ToString() + "'" + "and c12='" + connectDatapath.ParameterValue.ToString() + "'";
            // An InvalidOperationException from the selection is swallowed, and tableResult5 then
            // keeps the table from the previous call, or the initial empty table.
            try
            {
                tableResult5 = txt.selectTableWithConditions(tableTxt, condition);
            }
            catch (InvalidOperationException)
            {
            }
            // Reference comparison: the block runs whenever tableResult5 is a different object
            // from tableTxt, regardless of how many rows it has.
            if (tableResult5 != tableTxt)
            {
                int temp_int = Convert.ToInt32(tableResult5.Rows[0][0]);
                double temp_double = 0;
                double[] ClockList = { 500 };
                // Column 0 is scaled by 1e6 and divided by the total interpolation. Example: 12000
                // with channel 2 and datapath 4 gives 12000e6 / 8 = 1.5e9.
                temp_double = ((temp_int * 1000000.0) / (connectChannelInterp.ParameterValue * connectDatapath.ParameterValue));
                SetParamterValue("SetupMaxDataRate", temp_double);
            }
            // Runs even when the table lookup was skipped, so the DAC clock and PLL availability
            // always follow the current data rate and interpolation.
            CalculateDACCLK();
        }

        /// <summary>
        /// Computes the PLL dividers from the DAC clock and the desired reference clock, and
        /// records a validation error on the reference clock when no valid pair exists.
        /// </summary>
        private void CalculateMNdividers()
        {
            double fVCO = 0;
            int M = 0;
            double N = 0;
            // This array has six entries, unlike the seven in CalculateDACCLK, so index pairs
            // (0,1), (2,3) and (4,5) give the same three bands in Hz.
            double[] ProhibitedRange = { 2.9, 4.17, 4.35, 6.25, 8.7, 12.5 };
            double dacclk = (double)wizardParameters.GetWizardParameter("SetupDACCLK").GetParameterValue<decimal>();
            DeviceParameterViewModel<decimal> connect = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupDesiredClk");
            DeviceParameterViewModel<bool> connectEnablePLL = wizardParameters.GetDeviceParameterViewModel<bool>("SetupEnablePLL");

            // A DAC clock in the lowest band is multiplied by 3, in the middle band by 2 and in
            // the top band by 1. Outside all three bands fVCO stays 0.
            if ((dacclk > ProhibitedRange[0] * 1000000000) && (dacclk < ProhibitedRange[1] * 1000000000))
            {
                fVCO = dacclk * 3;
            }
            else if ((dacclk > ProhibitedRange[2] * 1000000000) && (dacclk < ProhibitedRange[3] * 1000000000))
            {
                fVCO = dacclk * 2;
            }
            else if ((dacclk > ProhibitedRange[4] * 1000000000) && (dacclk < ProhibitedRange[5] * 1000000000))
            {
                fVCO = dacclk;
            }
            // The reference must lie strictly between 30e6 and 2e9. M = ceiling(reference /
            // 500e6), so M ranges from 1 to 4. Example: 125e6 gives ceiling(0.25) = 1.
            if ((connect.ParameterValue > 30000000) && (connect.ParameterValue < 2000000000))
            {
                M = (int)Math.Ceiling(connect.ParameterValue / 500000000);
            }
            else
            {
                // On an out-of-range reference the method returns early, leaving both dividers and
                // SetupRealRefClk at their previous values.
                connect.Validation.AddError(connect, "ParameterValue", DortaTor.Csa.Validation.ValidationMessageCode.OutOfRange, "Reference Clock is outside supported range.");
                return;
            }
            // N = fVCO × M / (8 × reference). Example: a 6e9 DAC clock gives fVCO 12e9, and with
            // reference 125e6 and M 1, N = 12e9 / 1e9 = 12, which is an integer. A 122.88e6
            // reference would give about 12.2 and fail below.
            N = (double)fVCO * M / ((double)(connect.ParameterValue * 8));
            // A fractional N adds an error and returns, leaving the dividers unchanged. When fVCO
            // is 0, N is 0, passes this test, and both dividers are still written.
            if ((N - (int)N) != 0)
            {
                connect.Validation.AddError(connect, "ParameterValue", DortaTor.Csa.Validation.ValidationMessageCode.NotFoundInTable, "The DAC PLL reference clock frequency is not an integer multiple of the DAC clock frequency. Select a different reference clock.");
                return;
            }
            ((DeviceParameterViewModel<int>) divisor_m_name.ParameterViewModel).ParameterValue = M;
            ((DeviceParameterViewModel<int>) divisor_n_name.ParameterViewModel).ParameterValue = (int)N;
            // When N is a nonzero integer, this reproduces the reference clock. For fVCO 0 it is
            // 0/0, which is NaN.
            var realrefclk = (fVCO * M / (8 * N));
            // The fVCO check keeps that NaN out of SetParamterValue. When the PLL is unchecked or
            // fVCO is 0, the fixed value 122,880,000 is written instead.
            if (connectEnablePLL.ParameterValue == true && fVCO != 0)
            {
                SetParamterValue("SetupRealRefClk", realrefclk);
            }
            else
            {
                SetParamterValue("SetupRealRefClk", 122880000.0);
            }
        }
    }
}
