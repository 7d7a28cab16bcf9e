/*
 * Drives the AD9142A setup wizard. It keeps the derived values (data rate, DCI frequency,
 * reference clock, VCO frequency) in step with the user's inputs, and it turns dependent controls
 * on and off. At the end it copies every value into the device's "Setup" sequence and runs that
 * sequence. Initialize gathers the parameters of all steps into one list, and every other method
 * looks parameters up there by Id, so Initialize must run before ParameterDataChanged or
 * ExecuteWizardAction. Each edit is routed by parameter Id to the helpers that recompute or
 * re-gate whatever depends on it.
 */
using Board.AD9142A.Sequence;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Board.AD9142A
{
    public class InitializationWizardController : IWizardController
    {
        /// <summary>
        /// Flattened parameters of every wizard step, filled by Initialize and null until then.
        /// </summary>
        List<WizardStepParameterViewModel> wizardParameters;
        private static readonly int[] INTERPOLATION = new int[] {2, 4, 8};

        public void Initialize(WizardViewModel wizard)
        {
            wizardParameters = wizard.Steps.SelectMany(s => s.Parameters).ToList();
            
            // The dependent controls start disabled. configDLL below re-enables DLL_PHASE_OFFSET
            // if the DLL is already on, and configPLLSession re-enables the PLL-dependent ones
            // if the PLL is already on.
            wizardParameters.GetDeviceParameterViewModel<BigInteger>("DLL_PHASE_OFFSET").ParameterIsEnabled = false;        
            wizardParameters.GetDeviceParameterViewModel<int>       ("LOOP_DIVIDER").ParameterIsEnabled = false;
            wizardParameters.GetDeviceParameterViewModel<int>       ("VCO_DIVIDER").ParameterIsEnabled = false;
            wizardParameters.GetDeviceParameterViewModel<decimal>   ("RefClk").ParameterIsEnabled = false;
            wizardParameters.GetDeviceParameterViewModel<byte>      ("PLL_MANUAL_BAND").ParameterIsEnabled = false;
            wizardParameters.GetDeviceParameterViewModel<Int32>     ("AUTO_MANUAL_SEL").ParameterIsEnabled = false;
            
            // Derived values are computed from the loaded settings before any edit. The reference
            // clock and VCO frequency are computed only while the PLL is enabled; otherwise RefClk
            // keeps its current value.
            calDataRateAndDciRate();
            configDLL();
            configPLLSession();
            if (wizardParameters.GetDeviceParameterViewModel<Boolean>("PLL_ENABLE").ParameterValue)
            {
                calRefClkAndVCOFrequency();
            }
        }

        public void Dispose(WizardViewModel wizard)
        {
        }

        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
            // Sample rate, interpolation and bus width feed the data and DCI rates, and DLL_ENABLE
            // is handled in the same branch so the DLL controls are re-gated as well.
            if((parameter.Id == "FDac") || (parameter.Id == "Interp") || (parameter.Id == "DATA_BUS_WIDTH") || (parameter.Id == "DLL_ENABLE"))
            {
                calDataRateAndDciRate();
                configDLL();
            }
            // Re-gates the PLL controls; the block below then recomputes the clocks for the same
            // edit if the PLL is now on.
            if(parameter.Id == "PLL_ENABLE")
            {                
                configPLLSession();
            }
            if(parameter.Id == "AUTO_MANUAL_SEL")
            {
                enableVCOBandSel();
            }
            // FDac and PLL_ENABLE also match earlier branches, so one edit can run several blocks.
            // This recalculation runs last and so sees the gating already applied.
            if((parameter.Id == "LOOP_DIVIDER") || (parameter.Id == "VCO_DIVIDER") || (parameter.Id == "FDac") || (parameter.Id == "PLL_ENABLE"))
            {
                if (wizardParameters.GetDeviceParameterViewModel<Boolean>("PLL_ENABLE").ParameterValue)
                {
                    calRefClkAndVCOFrequency();
                }
            }            
        }

        /// <summary>
        /// Every step is accepted; no checks are made here.
        /// </summary>
        public bool ValidateStep(WizardStepViewModel step)
        {
            return true;
        }

        public object StepControl(WizardStepViewModel step)
        {
            // No step gets a custom control.
            return null;
        }

        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            DeviceSequenceTransaction sequence;
            // Returns false without running anything when the device has no "Setup" sequence or
            // that sequence is not an AD9142ABoardSetupSequence.
            if( wizard.Device.Sequences.TryGetSequence("Setup", out sequence))
            {
                var settingSequence = sequence as AD9142ABoardSetupSequence;
                if (settingSequence != null)
                {                    
                    settingSequence.Context     = wizard.Device;
                    settingSequence.RefClk      = wizardParameters.GetDeviceParameterViewModel<decimal>("RefClk").ParameterValue;
                    settingSequence.Fdac        = wizardParameters.GetDeviceParameterViewModel<decimal>("FDac").ParameterValue;
                    settingSequence.RefDiv      = wizardParameters.GetDeviceParameterViewModel<Int32>("LOOP_DIVIDER").ParameterValue;
                    settingSequence.VcoDiv      = wizardParameters.GetDeviceParameterViewModel<Int32>("VCO_DIVIDER").ParameterValue;
                    settingSequence.FData       = wizardParameters.GetDeviceParameterViewModel<decimal>("DataRate").ParameterValue;
                    settingSequence.FDci        = wizardParameters.GetDeviceParameterViewModel<decimal>("DCIFreq").ParameterValue;
                    settingSequence.PllEnable   = wizardParameters.GetDeviceParameterViewModel<Boolean>("PLL_ENABLE").ParameterValue;
                    settingSequence.VcoBand     = wizardParameters.GetDeviceParameterViewModel<byte>("PLL_MANUAL_BAND").ParameterValue;
                    settingSequence.Interp      = wizardParameters.GetDeviceParameterViewModel<Int32>("Interp").ParameterValue;
                    settingSequence.DataBusWidth= wizardParameters.GetDeviceParameterViewModel<Int32>("DATA_BUS_WIDTH").ParameterValue;
                    // DLL_ENABLE is an integer choice, and any nonzero value turns the DLL on
                    // here.
                    settingSequence.DllEnable   = (wizardParameters.GetDeviceParameterViewModel<Int32>("DLL_ENABLE").ParameterValue == 0 ? false : true);
                    // The explicit BigInteger-to-int cast throws OverflowException if the offset
                    // lies outside the int range.
                    settingSequence.DllPhase    = (int)wizardParameters.GetDeviceParameterViewModel<BigInteger>("DLL_PHASE_OFFSET").ParameterValue;
                    settingSequence.DelayTap    = wizardParameters.GetDeviceParameterViewModel<Int32>("DelayTap").ParameterValue;
                    settingSequence.LowDciEn    = wizardParameters.GetDeviceParameterViewModel<Boolean>("LOW_DCI_EN").ParameterValue;
                    settingSequence.DcCplLowEn  = wizardParameters.GetDeviceParameterViewModel<Boolean>("DC_COUPLE_LOW_EN").ParameterValue;
                    // Convert.ToBoolean maps 0 to false and any other value of AUTO_MANUAL_SEL to
                    // true.
                    settingSequence.PllMode     = Convert.ToBoolean(wizardParameters.GetDeviceParameterViewModel<Int32>("AUTO_MANUAL_SEL").ParameterValue);

                    using (new WaitCursor())
                    {
                        // TryThrow runs before true is returned, so a failure it reports
                        // propagates out of this method instead.
                        settingSequence.Command.Execute(null);
                        settingSequence.TryThrow();
                    }
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Data rate is FDac / Interp, and DCI rate is the data rate times 2^DATA_BUS_WIDTH. For
        /// example, FDac 1.2e9 with Interp 4 gives a data rate of 300e6. Bus width 0 then gives a
        /// DCI rate of 300e6, which sets LOW_DCI_EN, while bus width 1 gives 600e6, which clears
        /// it. An Interp of 0 throws DivideByZeroException.
        /// </summary>
        private void calDataRateAndDciRate()
        {
            decimal fdac = wizardParameters.GetDeviceParameterViewModel<decimal>("FDac").ParameterValue;
            Int32 dataBusWidth = wizardParameters.GetDeviceParameterViewModel<Int32>("DATA_BUS_WIDTH").ParameterValue;
            Int32 interp = wizardParameters.GetDeviceParameterViewModel<Int32>("Interp").ParameterValue;

            decimal dataRate = fdac / interp;
            // Math.Pow returns a double, which is converted to decimal before the multiply.
            decimal dciRate = dataRate * (decimal)Math.Pow(2, dataBusWidth);

            wizardParameters.GetDeviceParameterViewModel<decimal>("DataRate").ParameterValue = dataRate;
            wizardParameters.GetDeviceParameterViewModel<decimal>("DCIFreq").ParameterValue = dciRate;


            // LOW_DCI_EN is always overwritten: true below 350e6 and false at or above it, so any
            // manual choice is replaced on each rate change.
            if (dciRate < (decimal)350e6)
            {
                wizardParameters.GetDeviceParameterViewModel<Boolean>("LOW_DCI_EN").ParameterValue = true;
            }
            else
            {
                wizardParameters.GetDeviceParameterViewModel<Boolean>("LOW_DCI_EN").ParameterValue = false;
            }

        }

        /// <summary>
        /// The divider, RefClk and auto/manual controls are editable only while the PLL is on. The
        /// manual band is then re-gated because it depends on PLL_ENABLE too.
        /// </summary>
        private void configPLLSession()
        {
            Boolean pllEnable = wizardParameters.GetDeviceParameterViewModel<Boolean>("PLL_ENABLE").ParameterValue;
            wizardParameters.GetDeviceParameterViewModel<Int32>("VCO_DIVIDER").ParameterIsEnabled = pllEnable;
            wizardParameters.GetDeviceParameterViewModel<Int32>("LOOP_DIVIDER").ParameterIsEnabled = pllEnable;
            wizardParameters.GetDeviceParameterViewModel<decimal>("RefClk").ParameterIsEnabled = pllEnable;
            wizardParameters.GetDeviceParameterViewModel<Int32>("AUTO_MANUAL_SEL").ParameterIsEnabled = pllEnable;
            enableVCOBandSel();
        }


        /// <summary>
        /// Reference clock is FDac / 2^(LOOP_DIVIDER+1), and VCO frequency is FDac * 2^VCO_DIVIDER
        /// with the divider capped at 2. For example, FDac 2e9 with LOOP_DIVIDER 1 and VCO_DIVIDER
        /// 3 gives refd 4 and vcod 4 (after the cap), so RefClk is 500e6 and FVco is 8e9.
        /// </summary>
        private void calRefClkAndVCOFrequency()
        {            
            decimal fdac = wizardParameters.GetDeviceParameterViewModel<decimal>("FDac").ParameterValue;
            Int32 vcoDiv = wizardParameters.GetDeviceParameterViewModel<Int32>("VCO_DIVIDER").ParameterValue;            
            Int32 refDiv = wizardParameters.GetDeviceParameterViewModel<Int32>("LOOP_DIVIDER").ParameterValue;

            if (vcoDiv > 2)
            {
                vcoDiv = 2;
            }
           
            int refd = Convert.ToInt32(Math.Pow(2, refDiv + 1));
            int vcod = Convert.ToInt32(Math.Pow(2, vcoDiv));

            decimal refClk = fdac / refd;
            decimal vcoFreq = fdac * vcod;

            wizardParameters.GetDeviceParameterViewModel<decimal>("RefClk").ParameterValue = refClk;
            // Sets Data on the device parameter behind RefClk as well as the view model value.
            wizardParameters.GetDeviceParameter<decimal>("RefClk").Data = refClk;
            wizardParameters.GetDeviceParameterViewModel<decimal>("FVco").ParameterValue = vcoFreq;           
        }


        private void enableVCOBandSel()
        {
            Boolean pllEnable = wizardParameters.GetDeviceParameterViewModel<Boolean>("PLL_ENABLE").ParameterValue;
            Int32 autoManual = wizardParameters.GetDeviceParameterViewModel<Int32>("AUTO_MANUAL_SEL").ParameterValue;

            // Both operands are bools, so & acts as a logical AND. The manual band is editable
            // only when AUTO_MANUAL_SEL is 1 and the PLL is on.
            if ((autoManual == 1) & pllEnable)
            {
                wizardParameters.GetDeviceParameterViewModel<byte>("PLL_MANUAL_BAND").ParameterIsEnabled = true;
            }
            else
            {
                wizardParameters.GetDeviceParameterViewModel<byte>("PLL_MANUAL_BAND").ParameterIsEnabled = false;
            }
        }

        /// <summary>
        /// When DLL_ENABLE is 1, the phase offset is unlocked, DelayTap is forced to 3 and locked,
        /// and DC_COUPLE_LOW_EN is cleared. Any other value reverses this: DelayTap becomes
        /// editable but keeps its current value, and DC_COUPLE_LOW_EN is set.
        /// </summary>
        private void configDLL()
        {
            if (wizardParameters.GetDeviceParameterViewModel<Int32>("DLL_ENABLE").ParameterValue == 1)
            {
                wizardParameters.GetDeviceParameterViewModel<BigInteger>("DLL_PHASE_OFFSET").ParameterIsEnabled = true;
                wizardParameters.GetDeviceParameterViewModel<Int32>("DelayTap").ParameterValue = 3;
                wizardParameters.GetDeviceParameterViewModel<Int32>("DelayTap").ParameterIsEnabled = false;
                wizardParameters.GetDeviceParameterViewModel<Boolean>("DC_COUPLE_LOW_EN").ParameterValue = false;
            } 
            else
            {
                wizardParameters.GetDeviceParameterViewModel<BigInteger>("DLL_PHASE_OFFSET").ParameterIsEnabled = false;
                wizardParameters.GetDeviceParameterViewModel<Int32>("DelayTap").ParameterIsEnabled = true;
                wizardParameters.GetDeviceParameterViewModel<Boolean>("DC_COUPLE_LOW_EN").ParameterValue = true;
            }
        }
    }
}
