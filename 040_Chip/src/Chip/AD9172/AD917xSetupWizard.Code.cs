/*
 * Drives a setup wizard for a family of DAC parts by loading a per-part mode table from a text
 * file and narrowing it, one wizard choice at a time, to the rows that match the selected link
 * mode, JESD mode, channel interpolation and datapath interpolation. Initialize picks the table
 * file from the device name, caches parameter view models, loads the table and runs the whole
 * chain of filters and derived-value calculations once. ParameterDataChanged reruns the filter
 * chain on every edit. It then refreshes the link parameters, enable states, maximum data rate,
 * DAC clock, lane rate or PLL dividers, depending on which parameter changed. The filtered tables
 * tableResult1 to tableResult4 are shared state, each built from the one before, so the lookups
 * must run in link, JESD, channel, datapath order. ExecuteWizardAction commits the computed values
 * and runs the device's setup sequence.
 */
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI.Services;
using DortaTor.Csa.Validation.ViewModels;
using Chip.AD9172.Sequences;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TextToDataTable;

namespace Chip.AD9172
{
    /// <summary>
    /// Implements the wizard callbacks and keeps the mode table and its filtered subsets between
    /// calls; every other member reads wizardParameters, which Initialize fills, so Initialize must
    /// run first.
    /// </summary>
    public class InitializationWizardController : IWizardController
    {
        /// <summary>
        /// Flattened list of every parameter from every step; all lookups by id go through it.
        /// </summary>
        public List<WizardStepParameterViewModel> wizardParameters;
        /// <summary>
        /// Converter used both to load the mode file and to select rows from a table with a filter
        /// expression.
        /// </summary>
        private ConvertToTable txt = new ConvertToTable();
        /// <summary>
        /// Default file name, replaced in Initialize by a part-specific name when one matches, and
        /// then by its full path under the plugin directory.
        /// </summary>
        private string filepath = "AD9172_R2_Modes.txt";
        /// <summary>
        /// Full mode table as loaded; the code filters columns c10 (JESD mode), c11 (channel
        /// interpolation), c12 (datapath interpolation) and c13 (link mode), reads column 0 as the
        /// SERDES rate and reads columns 3 to 9 as the link parameters.
        /// </summary>
        private System.Data.DataTable tableTxt = new System.Data.DataTable();
        /// <summary>
        /// Rows of tableTxt matching the current link mode.
        /// </summary>
        private System.Data.DataTable tableResult1 = new System.Data.DataTable();
        /// <summary>
        /// Rows of tableResult1 that also match the JESD mode.
        /// </summary>
        private System.Data.DataTable tableResult2 = new System.Data.DataTable();
        /// <summary>
        /// Rows of tableResult2 that also match the channel interpolation.
        /// </summary>
        private System.Data.DataTable tableResult3 = new System.Data.DataTable();
        /// <summary>
        /// Rows of tableResult3 that also match the datapath interpolation.
        /// </summary>
        private System.Data.DataTable tableResult4 = new System.Data.DataTable();
        /// <summary>
        /// Rows of the full table matching all four keys at once, built by CalculateDataRange; left
        /// as it was when that select throws InvalidOperationException.
        /// </summary>
        private System.Data.DataTable tableResult5 = new System.Data.DataTable();
        /// <summary>
        /// Cached view models for the seven link parameters that DisplaySerdesParameter writes,
        /// resolved once in Initialize.
        /// </summary>
        private WizardStepParameterViewModel m_name;
        private WizardStepParameterViewModel l_name;
        private WizardStepParameterViewModel s_name;
        private WizardStepParameterViewModel f_name;
        private WizardStepParameterViewModel k_name;
        private WizardStepParameterViewModel n_name;
        private WizardStepParameterViewModel np_name;
        /// <summary>
        /// Resolving these in Initialize makes a missing SetupDACCLK, SetupLaneRate or
        /// SetupMaxDataRate parameter fail at startup.
        /// </summary>
        private WizardStepParameterViewModel dacclk;
        private WizardStepParameterViewModel lanerate;
        private WizardStepParameterViewModel maxdatarate;
        /// <summary>
        /// Targets for the M and N divider values written by CalculateMNdividers.
        /// </summary>
        private WizardStepParameterViewModel divisor_m_name;
        private WizardStepParameterViewModel divisor_n_name;

        /// <summary>
        /// Picks and loads the mode table, then runs the filters and calculations in dependency
        /// order so every derived field starts consistent with the default choices. Throws if the
        /// device is not an IObjectNode, if any cached parameter id is absent, if a filter step
        /// leaves no choices, or if CalculateMNdividers rejects the starting reference clock.
        /// </summary>
        public void Initialize(WizardViewModel wizard)
        {
            // SelectMany flattens the steps so a parameter from any step can be found by id.
            wizardParameters = wizard.Steps.SelectMany(s => s.Parameters).ToList();

            // The node's name selects the mode file and the node supplies the plugin directory.
            var dev = wizard.Device as IObjectNode;
            if (dev == null)
            {
                throw new InvalidOperationException("Device does not implement IObjectNode, so it cannot be used to find lookup table file path.");
            }

            // These are substring tests checked in order, so a name containing AD9173 takes the
            // AD9173 file whatever else it contains.
            if (dev.Name.Contains("AD9173"))
            {
                filepath = "AD9173_R2_Modes.txt";
            }
            // The AD9175, AD9174 and AD9176 files are checked before the AD9171 file. A name
            // matching none of the part numbers keeps the AD9172 file.
            else if (dev.Name.Contains("AD9175"))
            {
                filepath = "AD9175_R3_Modes.txt";
            }
            else if((dev.Name.Contains("AD9174")) || (dev.Name.Contains("AD9176")))
            {
                filepath = "AD9174_6_R3_Modes.txt";
            }
            else if (dev.Name.Contains("AD9171"))
            {
                filepath = "AD9171_R2_Modes.txt";
            }

            // Every part's file is resolved against the same AD9172 plugin directory.
            filepath = System.IO.Path.Combine(dev.GetPluginDir("AD9172"), filepath);

            // First throws InvalidOperationException if an id is missing, so Initialize fails
            // before the table is read.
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



            // Call function to read/convert text file and create table 
            ReadTable();

            // Look up table and filter tips and values for JESD link mode
            LookupTableBasedLinkMode();
            // SetTipsForJESDmode narrows the JESD choices and may reset the JESD value to the
            // smallest valid one before LookupTableBasedJESDmode filters on it; in the reverse
            // order the filter would use a value that is no longer offered.
            SetTipsForJESDmode();
            LookupTableBasedJESDmode();

            // Fills M, L, S, F, K, N and NP from the first row that matches the link mode and JESD
            // mode, and sets the channel enable states from M.
            DisplaySerdesParameter(tableResult2);

            // Look up table and filter tips and values for channel interpolation
            SetTipsForChannelInterp();
            // Builds tableResult3 from the channel value just confirmed, which
            // SetTipsForDatapathInterp reads next.
            LookupTableBasedChannelInterp();

            // Look up table and filter tips and values for datapath interpolation
            SetTipsForDatapathInterp();
            // Builds tableResult4 only after the datapath value has been forced into the offered
            // set.
            LookupTableBasedDatapathInterp();

            // Calculate max data rate
            CalculateDataRange();

            // Calculate initial dac clock             
            CalculateDACCLK();

            //Calculate initial lane rate
            CalculateLaneRate();

            // Calculate M and N dividers
            SetupDCTestMode();
            // SetupDCTestMode runs after DisplaySerdesParameter, so the DC test-mode box, not the
            // channel count, decides the initial enable state of the six DC fields.
            // CalculateMNdividers reads the DAC clock that CalculateDACCLK wrote above.
            CalculateMNdividers();

            return;
        }

        public void Dispose(WizardViewModel wizard)
        {

        }

        /// <summary>
        /// Handles any parameter edit. The filter chain is rebuilt first so the tables and choice
        /// lists reflect the new value. The switch then updates only what depends on the changed
        /// parameter, and the final check recomputes the maximum data rate for the edits that feed
        /// it.
        /// </summary>
        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
            string name = parameter.Id;
            //If JESD mode , channel interp , datapath interp change --> Maximum data rate update

            // Look up table and filter tips and values for JESD link mode
            LookupTableBasedLinkMode();
            // The JESD choices are only re-filtered when the link mode changes, before the stage
            // table is rebuilt.
            if (name == "SetupLinkMode")
            {
                SetTipsForJESDmode();
            }
            // Rebuilt on every edit so tableResult2 follows a JESD value that the tips step may
            // just have reset.
            LookupTableBasedJESDmode();

            // Look up table and filter tips and values for channel interpolation
            SetTipsForChannelInterp();
            // Channel tips are refreshed on every edit, and the call also recomputes the maximum
            // data rate and DAC clock through CalculateDataRange.
            LookupTableBasedChannelInterp();

            // Look up table and filter tips and values for datapath interpolation
            SetTipsForDatapathInterp();
            LookupTableBasedDatapathInterp();

            switch (name)
            {
                // The link, JESD, channel and datapath cases below set the same six DC fields from
                // M through DisplaySerdesParameter, so whichever of the two runs last decides
                // their state.
                case "SetupDCTestModeEn":
                    SetupDCTestMode();
                    break;
                case "SetupLinkMode":
                    // Look up table and filter tips and values for JESD link mode
                    SetTipsForJESDmode();
                    // tableResult2 has already been rebuilt above for the new link mode.
                    DisplaySerdesParameter(tableResult2);
                    break;
                case "SetupJESDmode":
                    // Look up table and filter tips and values for channel interpolation
                    SetTipsForChannelInterp();

                    // Look up table and filter tips and values for datapath interpolation
                    SetTipsForDatapathInterp();
                    DisplaySerdesParameter(tableResult2);
                    break;
                case "SetupChannelInterp":
                    // Look up table and filter tips and values for datapath interpolation
                    SetTipsForDatapathInterp();
                    // Each case passes the narrowest table built for the level that changed;
                    // DisplaySerdesParameter uses only its first row.
                    DisplaySerdesParameter(tableResult3);
                    break;
                case "SetupDatapathInterp":
                    // A datapath change uses tableResult4, the rows matching all four keys, and
                    // recomputes the maximum rate, which in turn recalculates the DAC clock.
                    DisplaySerdesParameter(tableResult4);
                    CalculateDataRange();
                    break;
                // The DAC clock is the input rate times both interpolation factors, so it must
                // follow a new input rate.
                case "SetupInputDataRate":
                    CalculateDACCLK();
                    break;
                // A DAC clock edit only recomputes the lane rate; the lane rate formula uses the
                // input rate, not the DAC clock.
                case "SetupDACCLK":
                    CalculateLaneRate();
                    break;
                case "SetupEnablePLL":
                    {
                        // The reference clock field is editable only while the PLL box is ticked.
                        // The dividers are recomputed either way, and CalculateMNdividers throws
                        // ArgumentException for a reference clock outside its range, such as the 0
                        // that the SetupRealRefClk case writes.
                        var plldivider = wizardParameters.GetDeviceParameterViewModel<bool>("SetupEnablePLL");
                        var divider2 = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupRealRefClk");
                        if (plldivider.ParameterValue)
                        {
                            divider2.ParameterIsEnabled = true;
                        }
                        else
                        {
                            divider2.ParameterIsEnabled = false;
                        }
                        CalculateMNdividers();
                    }
                    break;
                case "SetupRealRefClk":
                    {
                        // Tests whether the PLL checkbox is enabled, which CalculateDACCLK sets
                        // from the DAC clock band, not whether it is ticked; while it is disabled
                        // the reference clock is forced to 0.
                        if (wizardParameters.GetWizardParameter("SetupEnablePLL").GetDeviceParameterViewModel<bool>().ParameterIsEnabled)
                        {
                            CalculateMNdividers();
                        }
                        else
                        {
                            SetParamterValue("SetupRealRefClk", 0);
                        }
                        break;
                    }
                default:
                    break;
            }

            // These four edits change the interpolation product or the input rate, so the maximum
            // rate is recomputed once more after the switch.
            if (name == "SetupJESDmode" || name == "SetupChannelInterp" || name == "SetupDatapathInterp" || name == "SetupInputDataRate")
            {
                CalculateDataRange();
            }


        }

        /// <summary>
        /// Each step is accepted as is.
        /// </summary>
        public bool ValidateStep(WizardStepViewModel step)
        {
            return true;
        }

        /// <summary>
        /// Supplies no custom control for any step.
        /// </summary>
        public object StepControl(WizardStepViewModel step)
        {
            return null;
        }

        /// <summary>
        /// Runs the AD917xSetup sequence with this controller and the wizard's device. Deferred
        /// writes for the DAC clock, lane rate, PLL enable, reference clock and the seven link
        /// parameters are committed before the command executes, and TryThrow is called on the
        /// sequence afterwards. Returns false when no sequence has that name or it is not an
        /// AD917xSetupSequence.
        /// </summary>
        public bool ExecuteWizardAction(WizardViewModel wizard)
        {

            // The pattern match gives typed access to the sequence's controller and Context
            // members, which are set before the command runs.
            if (wizard.Device.Sequences.TryGetSequence("AD917xSetup", out var txn))
            {
                if (txn is AD917xSetupSequence s)
                {
                    s.controller = this;
                    s.Context = wizard.Device;
                    wizardParameters.GetWizardParameter("SetupDACCLK").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("SetupLaneRate").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("SetupEnablePLL").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("SetupRealRefClk").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("M_NAME").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("L_NAME").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("S_NAME").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("F_NAME").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("K_NAME").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("N_NAME").ParameterViewModel.CommitDeferredWrite();
                    wizardParameters.GetWizardParameter("NP_NAME").ParameterViewModel.CommitDeferredWrite();
                    // The using block keeps the wait cursor up through the command and TryThrow,
                    // and releases it even if either throws.
                    using (new WaitCursor())
                    {
                        s.Command.Execute(null);
                        s.TryThrow();
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Public setter that writes a double result into a decimal parameter. Convert.ToDecimal
        /// throws OverflowException for NaN, infinity or values beyond the decimal range, which a
        /// zero interpolation factor or a zero L would produce in the rate formulas.
        /// </summary>
        public void SetParamterValue(string name, double value)
        {
            var pvm = wizardParameters.GetDeviceParameterViewModel<decimal>(name);
            pvm.ParameterValue = Convert.ToDecimal(value);
        }

        /// <summary>
        /// Enables all six DC channel fields when the test-mode box is ticked and disables them
        /// otherwise; the two branches cover both boolean values.
        /// </summary>
        private void SetupDCTestMode()
        {
            var pEn = wizardParameters.GetDeviceParameterViewModel<bool>("SetupDCTestModeEn");
            var pDCChannel0 = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel0DC");
            var pDCChannel1 = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel1DC");
            var pDCChannel2 = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel2DC");
            var pDCChannel3 = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel3DC");
            var pDCChannel4 = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel4DC");
            var pDCChannel5 = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel5DC");
            if (pEn.ParameterValue)
            {

                pDCChannel0.ParameterIsEnabled = true;
                pDCChannel1.ParameterIsEnabled = true;
                pDCChannel2.ParameterIsEnabled = true;
                pDCChannel3.ParameterIsEnabled = true;
                pDCChannel4.ParameterIsEnabled = true;
                pDCChannel5.ParameterIsEnabled = true;

                return;
            }
            else if (pEn.ParameterValue == false)
            {
                pDCChannel0.ParameterIsEnabled = false;
                pDCChannel1.ParameterIsEnabled = false;
                pDCChannel2.ParameterIsEnabled = false;
                pDCChannel3.ParameterIsEnabled = false;
                pDCChannel4.ParameterIsEnabled = false;
                pDCChannel5.ParameterIsEnabled = false;



                return;
            }

        }
    
        /// <summary>
        /// Loads the selected mode file into tableTxt; later filters address its columns by the
        /// names c10 to c13 and by index.
        /// </summary>
        private void ReadTable()
        {
            tableTxt = txt.convertToDataTable(filepath);
        }

        /// <summary>
        /// Builds a filter expression such as c13='1' from the link mode, with the value quoted as
        /// text, and keeps the matching rows of the full table in tableResult1.
        /// </summary>
        private void LookupTableBasedLinkMode()
        {
            var parameterLinkMode = wizardParameters.GetDeviceParameterViewModel<int>("SetupLinkMode");
            var LinkMode = parameterLinkMode.ParameterValue.ToString();
            var conditionLinkMode = "c13='" + LinkMode + "'";

            tableResult1 = txt.selectTableWithConditions(tableTxt, conditionLinkMode);
        }

        /// <summary>
        /// Restricts the JESD mode drop-down to the c10 values present in tableResult1. Example:
        /// rows with c10 of 9, 3 and 3 give the sorted list 3, 3, 9, so the filter offers 3 and 9,
        /// and a current value of 5 is replaced by 3. An empty tableResult1 makes ElementAt(0)
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        private void SetTipsForJESDmode()
        {
            List<int> JESDmodeList = new List<int>();

            for (int i = 0; i < tableResult1.Rows.Count; i++)
            {
                // Each cell must convert to an int.
                JESDmodeList.Add(Convert.ToInt32(tableResult1.Rows[i]["c10"]));
            }
            JESDmodeList.Sort();

            var tipsArrayJESDmode = JESDmodeList.ToArray();
            var JESDmode = wizardParameters.GetDeviceParameterViewModel<int>("SetupJESDmode");
            var JESDmodevalidationviewmodel = JESDmode?.Validator as EnumerationValidationViewModel<int>;
            int minelement = JESDmodeList.ElementAt(0);

            // The filter captures this call's array, so the drop-down keeps these choices until
            // the next call replaces the filter.
            JESDmodevalidationviewmodel.ValueChoicesFilter = element => tipsArrayJESDmode.Contains(element.Value);
            // Resetting to the smallest choice keeps the value inside the offered set before
            // LookupTableBasedJESDmode filters on it.
            if (!JESDmodeList.Contains(JESDmode.ParameterValue))
            {
                JESDmode.ParameterValue = minelement;
            }

        }

        /// <summary>
        /// Keeps the rows of tableResult1 whose c10 equals the current JESD mode, giving
        /// tableResult2.
        /// </summary>
        private void LookupTableBasedJESDmode()
        {
            var parameterJESDmode = wizardParameters.GetDeviceParameterViewModel<int>("SetupJESDmode");
            var JESDmode = parameterJESDmode.ParameterValue.ToString();
            var conditionJESDmode = "c10='" + JESDmode + "'";

            tableResult2 = txt.selectTableWithConditions(tableResult1, conditionJESDmode);
        }

        /// <summary>
        /// Same pattern as SetTipsForJESDmode, one level down: offers the c11 values of
        /// tableResult2 and falls back to the smallest one when the current value is not among
        /// them.
        /// </summary>
        private void SetTipsForChannelInterp()
        {

            List<int> ChannelInterpList = new List<int>();

            for (int i = 0; i < tableResult2.Rows.Count; i++)
            {
                ChannelInterpList.Add(Convert.ToInt32(tableResult2.Rows[i]["c11"]));
            }
            ChannelInterpList.Sort();

            var tipsArrayChannelInterp = ChannelInterpList.ToArray();
            var ChannelInterp = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannelInterp");
            var ChannelInterpValidationViewModel = ChannelInterp?.Validator as EnumerationValidationViewModel<int>;
            int minelement = ChannelInterpList.ElementAt(0);

            ChannelInterpValidationViewModel.ValueChoicesFilter = element => tipsArrayChannelInterp.Contains(element.Value);
            if (!ChannelInterpList.Contains(ChannelInterp.ParameterValue))
            {
                ChannelInterp.ParameterValue = minelement;
            }

            // Recalculating here means an adjusted channel value updates the maximum rate, DAC
            // clock and PLL enable state at once.
            CalculateDataRange();
        }

        /// <summary>
        /// Narrows tableResult2 to the current channel interpolation, giving tableResult3.
        /// </summary>
        private void LookupTableBasedChannelInterp()
        {
            var parameterChannelInterp = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannelInterp");
            var ChannelInterp = parameterChannelInterp.ParameterValue.ToString();
            var conditionChannelInterp = "c11='" + ChannelInterp + "'";

            tableResult3 = txt.selectTableWithConditions(tableResult2, conditionChannelInterp);
        }

        /// <summary>
        /// Offers the c12 values of tableResult3 for datapath interpolation, falls back to the
        /// smallest when the current value is not among them, then recalculates the maximum rate
        /// and DAC clock.
        /// </summary>
        private void SetTipsForDatapathInterp()
        {

            List<int> DatapathInterpList = new List<int>();

            for (int i = 0; i < tableResult3.Rows.Count; i++)
            {
                DatapathInterpList.Add(Convert.ToInt32(tableResult3.Rows[i]["c12"]));
            }
            DatapathInterpList.Sort();

            var tipsArrayDatapathInterp = DatapathInterpList.ToArray();
            var DatapathInterp = wizardParameters.GetDeviceParameterViewModel<int>("SetupDatapathInterp");
            var DatapathInterpViewModel = DatapathInterp?.Validator as EnumerationValidationViewModel<int>;
            int minelement = DatapathInterpList.ElementAt(0);

            DatapathInterpViewModel.ValueChoicesFilter = element => tipsArrayDatapathInterp.Contains(element.Value);

            if (!DatapathInterpList.Contains(DatapathInterp.ParameterValue))
            {
                DatapathInterp.ParameterValue = minelement;
            }

            CalculateDataRange();
        }

        /// <summary>
        /// Narrows tableResult3 to the current datapath interpolation, giving tableResult4, which
        /// DisplaySerdesParameter reads after a datapath edit.
        /// </summary>
        private void LookupTableBasedDatapathInterp()
        {
            var parameterDatapathInterp = wizardParameters.GetDeviceParameterViewModel<int>("SetupDatapathInterp");
            var DatapathInterp = parameterDatapathInterp.ParameterValue.ToString();
            var conditionDatapathInterp = "c12='" + DatapathInterp + "'";

            tableResult4 = txt.selectTableWithConditions(tableResult3, conditionDatapathInterp);
        }

        /// <summary>
        /// Copies the link parameters from the first row of the given table into the cached fields
        /// and sets which channel, NCO, gain and DC fields are editable. The table needs at least
        /// one row, and every column of that row must convert to int, because the whole row is
        /// converted before any value is used.
        /// </summary>
        private void DisplaySerdesParameter(System.Data.DataTable table)
        {
            List<int> list = new List<int>();

            for (int i = 0; i < table.Columns.Count; i++)
            {
                list.Add(Convert.ToInt32(table.Rows[0][i]));

            }

            // Columns 3 to 9 are assigned in order to M_NAME, L_NAME, S_NAME, F_NAME, K_NAME,
            // N_NAME and NP_NAME.
            int DLL = list[3];
            int DLM = list[4];
            int DLL_2 = list[5];
            int DLmL = list[6];
            int DLS = list[7];
            int DLK = list[8];
            int DLN = list[9];

            ((DeviceParameterViewModel<int>)m_name.ParameterViewModel).ParameterValue = DLL;
            ((DeviceParameterViewModel<int>)l_name.ParameterViewModel).ParameterValue = DLM;
            ((DeviceParameterViewModel<int>)s_name.ParameterViewModel).ParameterValue = DLL_2;
            ((DeviceParameterViewModel<int>)f_name.ParameterViewModel).ParameterValue = DLmL;
            ((DeviceParameterViewModel<int>)k_name.ParameterViewModel).ParameterValue = DLS;
            ((DeviceParameterViewModel<int>)n_name.ParameterViewModel).ParameterValue = DLK;
            ((DeviceParameterViewModel<int>)np_name.ParameterViewModel).ParameterValue = DLN;

            var linkmodevm = wizardParameters.GetDeviceParameterViewModel<int>("SetupLinkMode");
            var Channel0vm = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel0");
            var Channel1vm = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel1");
            var Channel2vm = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel2");
            var Channel3vm = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel3");
            var Channel4vm = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel4");
            var Channel5vm = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel5");
            var FinalNCO0vm = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupFinalNCO0");
            var FinalNCO1vm = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupFinalNCO1");

            var Channel0Gainvm = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel0Gain");
            var Channel1Gainvm = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel1Gain");
            var Channel2Gainvm = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel2Gain");
            var Channel3Gainvm = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel3Gain");
            var Channel4Gainvm = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel4Gain");
            var Channel5Gainvm = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupChannel5Gain");

            var Channel0DCvm = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel0DC");
            var Channel1DCvm = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel1DC");
            var Channel2DCvm = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel2DC");
            var Channel3DCvm = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel3DC");
            var Channel4DCvm = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel4DC");
            var Channel5DCvm = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannel5DC");
            // The M value chooses the enable pattern below; any value other than 1, 2, 4 or 6
            // leaves every field's enable state as it was.
            int frequency = Convert.ToInt32(DLL);

            // Link mode 0 enables channels from 0 upward with only final NCO 0: M of 2 gives one
            // channel, 4 gives two, 6 gives three, and M of 1 disables them all.
            if (linkmodevm.ParameterValue == 0)
            {
                if (frequency == 1)
                {
                    Channel0vm.ParameterIsEnabled = false;
                    Channel1vm.ParameterIsEnabled = false;
                    Channel2vm.ParameterIsEnabled = false;
                    Channel3vm.ParameterIsEnabled = false;
                    Channel4vm.ParameterIsEnabled = false;
                    Channel5vm.ParameterIsEnabled = false;

                    FinalNCO0vm.ParameterIsEnabled = false;
                    FinalNCO1vm.ParameterIsEnabled = false;

                    Channel0Gainvm.ParameterIsEnabled = false;
                    Channel1Gainvm.ParameterIsEnabled = false;
                    Channel2Gainvm.ParameterIsEnabled = false;
                    Channel3Gainvm.ParameterIsEnabled = false;
                    Channel4Gainvm.ParameterIsEnabled = false;
                    Channel5Gainvm.ParameterIsEnabled = false;

                    Channel0DCvm.ParameterIsEnabled = false;
                    Channel1DCvm.ParameterIsEnabled = false;
                    Channel2DCvm.ParameterIsEnabled = false;
                    Channel3DCvm.ParameterIsEnabled = false;
                    Channel4DCvm.ParameterIsEnabled = false;
                    Channel5DCvm.ParameterIsEnabled = false;

                    return;
                }
                else if (frequency == 2)
                {
                    Channel0vm.ParameterIsEnabled = true;
                    Channel1vm.ParameterIsEnabled = false;
                    Channel2vm.ParameterIsEnabled = false;
                    Channel3vm.ParameterIsEnabled = false;
                    Channel4vm.ParameterIsEnabled = false;
                    Channel5vm.ParameterIsEnabled = false;

                    FinalNCO0vm.ParameterIsEnabled = true;
                    FinalNCO1vm.ParameterIsEnabled = false;

                    Channel0Gainvm.ParameterIsEnabled = true;
                    Channel1Gainvm.ParameterIsEnabled = false;
                    Channel2Gainvm.ParameterIsEnabled = false;
                    Channel3Gainvm.ParameterIsEnabled = false;
                    Channel4Gainvm.ParameterIsEnabled = false;
                    Channel5Gainvm.ParameterIsEnabled = false;

                    Channel0DCvm.ParameterIsEnabled = true;
                    Channel1DCvm.ParameterIsEnabled = false;
                    Channel2DCvm.ParameterIsEnabled = false;
                    Channel3DCvm.ParameterIsEnabled = false;
                    Channel4DCvm.ParameterIsEnabled = false;
                    Channel5DCvm.ParameterIsEnabled = false;

                    return;
                }
                else if (frequency == 4)
                {
                    Channel0vm.ParameterIsEnabled = true;
                    Channel1vm.ParameterIsEnabled = true;
                    Channel2vm.ParameterIsEnabled = false;
                    Channel3vm.ParameterIsEnabled = false;
                    Channel4vm.ParameterIsEnabled = false;
                    Channel5vm.ParameterIsEnabled = false;

                    FinalNCO0vm.ParameterIsEnabled = true;
                    FinalNCO1vm.ParameterIsEnabled = false;

                    Channel0Gainvm.ParameterIsEnabled = true;
                    Channel1Gainvm.ParameterIsEnabled = true;
                    Channel2Gainvm.ParameterIsEnabled = false;
                    Channel3Gainvm.ParameterIsEnabled = false;
                    Channel4Gainvm.ParameterIsEnabled = false;
                    Channel5Gainvm.ParameterIsEnabled = false;

                    Channel0DCvm.ParameterIsEnabled = true;
                    Channel1DCvm.ParameterIsEnabled = true;
                    Channel2DCvm.ParameterIsEnabled = false;
                    Channel3DCvm.ParameterIsEnabled = false;
                    Channel4DCvm.ParameterIsEnabled = false;
                    Channel5DCvm.ParameterIsEnabled = false;

                    return;
                }
                else if (frequency == 6)
                {
                    Channel0vm.ParameterIsEnabled = true;
                    Channel1vm.ParameterIsEnabled = true;
                    Channel2vm.ParameterIsEnabled = true;
                    Channel3vm.ParameterIsEnabled = false;
                    Channel4vm.ParameterIsEnabled = false;
                    Channel5vm.ParameterIsEnabled = false;

                    FinalNCO0vm.ParameterIsEnabled = true;
                    FinalNCO1vm.ParameterIsEnabled = false;

                    Channel0Gainvm.ParameterIsEnabled = true;
                    Channel1Gainvm.ParameterIsEnabled = true;
                    Channel2Gainvm.ParameterIsEnabled = true;
                    Channel3Gainvm.ParameterIsEnabled = false;
                    Channel4Gainvm.ParameterIsEnabled = false;
                    Channel5Gainvm.ParameterIsEnabled = false;

                    Channel0DCvm.ParameterIsEnabled = true;
                    Channel1DCvm.ParameterIsEnabled = true;
                    Channel2DCvm.ParameterIsEnabled = true;
                    Channel3DCvm.ParameterIsEnabled = false;
                    Channel4DCvm.ParameterIsEnabled = false;
                    Channel5DCvm.ParameterIsEnabled = false;

                    return;
                }
            }

            else
            {
                // Any other link mode treats channels 0 to 2 and 3 to 5 as two groups with both
                // final NCOs on: M of 2 enables channels 0 and 3, 4 enables 0, 1, 3 and 4, 6
                // enables all six, and M of 1 disables them all.
                if (frequency == 1)
                {
                    Channel0vm.ParameterIsEnabled = false;
                    Channel1vm.ParameterIsEnabled = false;
                    Channel2vm.ParameterIsEnabled = false;
                    Channel3vm.ParameterIsEnabled = false;
                    Channel4vm.ParameterIsEnabled = false;
                    Channel5vm.ParameterIsEnabled = false;

                    FinalNCO0vm.ParameterIsEnabled = false;
                    FinalNCO1vm.ParameterIsEnabled = false;

                    Channel0Gainvm.ParameterIsEnabled = false;
                    Channel1Gainvm.ParameterIsEnabled = false;
                    Channel2Gainvm.ParameterIsEnabled = false;
                    Channel3Gainvm.ParameterIsEnabled = false;
                    Channel4Gainvm.ParameterIsEnabled = false;
                    Channel5Gainvm.ParameterIsEnabled = false;

                    Channel0DCvm.ParameterIsEnabled = false;
                    Channel1DCvm.ParameterIsEnabled = false;
                    Channel2DCvm.ParameterIsEnabled = false;
                    Channel3DCvm.ParameterIsEnabled = false;
                    Channel4DCvm.ParameterIsEnabled = false;
                    Channel5DCvm.ParameterIsEnabled = false;


                    return;
                }
                else if (frequency == 2)
                {
                    Channel0vm.ParameterIsEnabled = true;
                    Channel1vm.ParameterIsEnabled = false;
                    Channel2vm.ParameterIsEnabled = false;
                    Channel3vm.ParameterIsEnabled = true;
                    Channel4vm.ParameterIsEnabled = false;
                    Channel5vm.ParameterIsEnabled = false;

                    FinalNCO0vm.ParameterIsEnabled = true;
                    FinalNCO1vm.ParameterIsEnabled = true;

                    Channel0Gainvm.ParameterIsEnabled = true;
                    Channel1Gainvm.ParameterIsEnabled = false;
                    Channel2Gainvm.ParameterIsEnabled = false;
                    Channel3Gainvm.ParameterIsEnabled = true;
                    Channel4Gainvm.ParameterIsEnabled = false;
                    Channel5Gainvm.ParameterIsEnabled = false;

                    Channel0DCvm.ParameterIsEnabled = true;
                    Channel1DCvm.ParameterIsEnabled = false;
                    Channel2DCvm.ParameterIsEnabled = false;
                    Channel3DCvm.ParameterIsEnabled = true;
                    Channel4DCvm.ParameterIsEnabled = false;
                    Channel5DCvm.ParameterIsEnabled = false;

                    return;
                }
                else if (frequency == 4)
                {
                    Channel0vm.ParameterIsEnabled = true;
                    Channel1vm.ParameterIsEnabled = true;
                    Channel2vm.ParameterIsEnabled = false;
                    Channel3vm.ParameterIsEnabled = true;
                    Channel4vm.ParameterIsEnabled = true;
                    Channel5vm.ParameterIsEnabled = false;

                    FinalNCO0vm.ParameterIsEnabled = true;
                    FinalNCO1vm.ParameterIsEnabled = true;

                    Channel0Gainvm.ParameterIsEnabled = true;
                    Channel1Gainvm.ParameterIsEnabled = true;
                    Channel2Gainvm.ParameterIsEnabled = false;
                    Channel3Gainvm.ParameterIsEnabled = true;
                    Channel4Gainvm.ParameterIsEnabled = true;
                    Channel5Gainvm.ParameterIsEnabled = false;

                    Channel0DCvm.ParameterIsEnabled = true;
                    Channel1DCvm.ParameterIsEnabled = true;
                    Channel2DCvm.ParameterIsEnabled = false;
                    Channel3DCvm.ParameterIsEnabled = true;
                    Channel4DCvm.ParameterIsEnabled = true;
                    Channel5DCvm.ParameterIsEnabled = false;

                    return;
                }
                else if (frequency == 6)
                {
                    Channel0vm.ParameterIsEnabled = true;
                    Channel1vm.ParameterIsEnabled = true;
                    Channel2vm.ParameterIsEnabled = true;
                    Channel3vm.ParameterIsEnabled = true;
                    Channel4vm.ParameterIsEnabled = true;
                    Channel5vm.ParameterIsEnabled = true;

                    FinalNCO0vm.ParameterIsEnabled = true;
                    FinalNCO1vm.ParameterIsEnabled = true;

                    Channel0Gainvm.ParameterIsEnabled = true;
                    Channel1Gainvm.ParameterIsEnabled = true;
                    Channel2Gainvm.ParameterIsEnabled = true;
                    Channel3Gainvm.ParameterIsEnabled = true;
                    Channel4Gainvm.ParameterIsEnabled = true;
                    Channel5Gainvm.ParameterIsEnabled = true;

                    Channel0DCvm.ParameterIsEnabled = true;
                    Channel1DCvm.ParameterIsEnabled = true;
                    Channel2DCvm.ParameterIsEnabled = true;
                    Channel3DCvm.ParameterIsEnabled = true;
                    Channel4DCvm.ParameterIsEnabled = true;
                    Channel5DCvm.ParameterIsEnabled = true;

                    return;
                }
            }
        }

        /// <summary>
        /// Sets the DAC clock to input rate times datapath times channel interpolation. The PLL
        /// checkbox is enabled only when that clock falls inside one of three bands and is
        /// otherwise disabled and cleared. Example: a 1.5 GHz input with datapath 4 and channel 1
        /// gives 6 GHz, inside the 4.35 to 6.25 GHz band, so the box is enabled; 7 GHz falls
        /// between bands and clears it.
        /// </summary>
        private void CalculateDACCLK()
        {
            // Values are in GHz and are scaled by 1e9 in the comparison; indexes 1 to 6 form the
            // three bands.
            double[] delayRange = { 0.1, 2.9, 4.17, 4.35, 6.25, 8.7, 12.5 }; //ghz

            var parameterChannelInterp = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannelInterp");
            var DatapathInterp = wizardParameters.GetDeviceParameterViewModel<int>("SetupDatapathInterp");
            var InputDataRate = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupInputDataRate");
            var Div2 = wizardParameters.GetDeviceParameterViewModel<bool>("SetupEnablePLL");

            double dataCLK = 0;

            // The product is taken in decimal and then converted to double.
            dataCLK = Convert.ToDouble(InputDataRate.ParameterValue * DatapathInterp.ParameterValue * parameterChannelInterp.ParameterValue);

            // Bounds are exclusive, so a clock exactly on an edge such as 6.25 GHz disables the
            // box.
            if ((dataCLK > (delayRange[1] * 1000000000) && dataCLK < (delayRange[2] * 1000000000)) ||
                (dataCLK > (delayRange[3] * 1000000000) && dataCLK < (delayRange[4] * 1000000000)) ||
                (dataCLK > (delayRange[5] * 1000000000) && dataCLK < (delayRange[6] * 1000000000)))
            {
                Div2.ParameterIsEnabled = true;
            }
            else
            {
                Div2.ParameterIsEnabled = false;
                Div2.ParameterValue = false;
            }

            SetParamterValue("SetupDACCLK", dataCLK);
        }

        /// <summary>
        /// Lane rate = M / L × NP × 1.25 × input rate. Example: M 2, L 4, NP 16 and a 1 GHz input
        /// give 0.5 × 16 × 1.25 × 1 GHz = 10 GHz. M, L and NP are read from the parameters, so
        /// DisplaySerdesParameter must have filled them first.
        /// </summary>
        private void CalculateLaneRate()
        {
            var InputDataRate = wizardParameters.GetDeviceParameterViewModel<decimal>("SetupInputDataRate");
            var M = wizardParameters.GetDeviceParameterViewModel<int>("M_NAME").ParameterValue;
            var L = wizardParameters.GetDeviceParameterViewModel<int>("L_NAME").ParameterValue;
            var NP = wizardParameters.GetDeviceParameterViewModel<int>("NP_NAME").ParameterValue;
            double laneRate = 0;
            // Casting L to double avoids integer division, so M 1 and L 2 give 0.5 rather than 0.
            laneRate = Convert.ToDouble(M / (double)(L) * NP * 1.25 * (double)(InputDataRate.ParameterValue));
            SetParamterValue("SetupLaneRate", laneRate);
        }

        /// <summary>
        /// Finds the rows matching all four selections in the full table and sets the maximum input
        /// data rate from the SERDES rate in column 0 divided by the total interpolation. It always
        /// ends by recomputing the DAC clock, so every caller also refreshes that value and the PLL
        /// enable state.
        /// </summary>
        private void CalculateDataRange()
        {
            var parameterLinkMode = wizardParameters.GetDeviceParameterViewModel<int>("SetupLinkMode");
            var parameterJESDmode = wizardParameters.GetDeviceParameterViewModel<int>("SetupJESDmode");
            var parameterChannelInterp = wizardParameters.GetDeviceParameterViewModel<int>("SetupChannelInterp");
            var parameterDatapathInterp = wizardParameters.GetDeviceParameterViewModel<int>("SetupDatapathInterp");
            // One combined expression with all four keys is run against tableTxt, independent of
            // tableResult4.
            var conditions = "c13='" + parameterLinkMode.ParameterValue.ToString()
                            + "'" + "and c10='" + parameterJESDmode.ParameterValue.ToString()
                            + "'" + "and c11='" + parameterChannelInterp.ParameterValue.ToString()
                            + "'" + "and c12='" + parameterDatapathInterp.ParameterValue.ToString() + "'";

            // An InvalidOperationException from the select is swallowed, and tableResult5 keeps
            // its previous contents.
            try
            {
                tableResult5 = txt.selectTableWithConditions(tableTxt, conditions);
            }
            catch (InvalidOperationException)
            {
            }

            // This is a reference comparison: the rate is computed only when tableResult5 is a
            // different table object from tableTxt, and row 0 must then exist.
            if (tableResult5 != tableTxt)
            {
                int serdesRate = Convert.ToInt32(tableResult5.Rows[0][0]);
                double maxRate = 0;
                // A fixed 500 Mbps is added to the SERDES rate in every branch except 3000.
                double[] jesd204bSerdesRate = { 500 }; //Mbps

                // Example: SERDES 3000 with channel 2 and datapath 4 gives 3000e6 / 8 = 375e6;
                // SERDES 12000 with channel 1 and datapath 8 gives 12500e6 / 8 = 1.5625e9.
                if (serdesRate == 3000)
                {
                    maxRate = ((double)serdesRate * 1000000) / (parameterChannelInterp.ParameterValue * parameterDatapathInterp.ParameterValue);
                }
                else if (serdesRate == 6000)
                {
                    maxRate = (serdesRate + jesd204bSerdesRate[0]) * 1000000 / (parameterChannelInterp.ParameterValue * parameterDatapathInterp.ParameterValue);
                }
                else if (serdesRate == 12000)
                {
                    maxRate = (serdesRate + jesd204bSerdesRate[0]) * 1000000 / (parameterChannelInterp.ParameterValue * parameterDatapathInterp.ParameterValue);

                }
                else
                {
                    maxRate = (serdesRate + jesd204bSerdesRate[0]) * 1000000 / (parameterChannelInterp.ParameterValue * parameterDatapathInterp.ParameterValue);
                }

                SetParamterValue("SetupMaxDataRate", maxRate);
            }

            // Runs even when no rate was computed, so the DAC clock always follows the current
            // choices.
            CalculateDACCLK();
        }
        /// <summary>
        /// Derives the PLL divider pair from the DAC clock and reference clock parameters. The DAC
        /// clock gets a multiplier by band: 3× for 2.9–4.17 GHz, 2× for 4.35–6.25 GHz, 1× for
        /// 8.7–12.5 GHz, and 0 outside them. M is the reference clock divided by 500 MHz, rounded
        /// up. N is the multiplied clock × M / (8 × reference clock), truncated.
        /// </summary>
        private void CalculateMNdividers()
        {
            double DACclk = 0;
            int M = 0;
            int N = 0;
            double[] frange = { Convert.ToDouble(2.9), Convert.ToDouble(4.17), Convert.ToDouble(4.35), Convert.ToDouble(6.25), Convert.ToDouble(8.7), Convert.ToDouble(12.5) }; //ghz

            double dataCLK = (Convert.ToDouble(DortaTor.Csa.Evaluation.WizardExtensions.GetParameterValue<decimal>(DortaTor.Csa.Evaluation.WizardExtensions.GetWizardParameter(this.wizardParameters, "SetupDACCLK"))));
            double refCLK = (Convert.ToDouble(DortaTor.Csa.Evaluation.WizardExtensions.GetParameterValue<decimal>(DortaTor.Csa.Evaluation.WizardExtensions.GetWizardParameter(this.wizardParameters, "SetupRealRefClk"))));

            // Example: a 3 GHz DAC clock falls in the first band and becomes 9 GHz; a clock
            // between bands leaves DACclk at 0, so N comes out 0.
            if (dataCLK > (frange[0] * 1000000000) && dataCLK < (frange[1] * 1000000000))
            {
                DACclk = 3 * dataCLK;
            }
            else if (dataCLK > (frange[2] * 1000000000) && dataCLK < (frange[3] * 1000000000))
            {
                DACclk = 2 * dataCLK;
            }
            else if (dataCLK > (frange[4] * 1000000000) && dataCLK < (frange[5] * 1000000000))
            {
                DACclk = 1 * dataCLK;
            }

            // The reference clock must lie strictly between 30 MHz and 2000 MHz; any other value,
            // including the 0 written while the PLL box is disabled, throws ArgumentException to
            // the caller.
            if ((refCLK > (30 * 1000000)) && (refCLK < (2000 * 1000000)))
            {
                // Examples: 100 MHz gives M 1, 750 MHz gives 2, 1999 MHz gives 4.
                M = (int)Math.Ceiling(refCLK / (500 * 1000000));
            }
            else
            {
                throw new ArgumentException("Reference Clock is outside supported range.");
            }

            // The cast truncates toward zero. Example: 9 GHz with M 1 and a 100 MHz reference
            // gives 9e9 / 8e8 = 11.25, so N is 11.
            N = (int)((DACclk * M) / (refCLK * 8));

            ((DeviceParameterViewModel<int>)divisor_m_name.ParameterViewModel).ParameterValue = M;
            ((DeviceParameterViewModel<int>)divisor_n_name.ParameterViewModel).ParameterValue = N;
        }
    }
}
