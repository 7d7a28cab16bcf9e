/*
 * Runs the board's initialization wizard. Initialize gathers the parameters of every step into one
 * flat list. From then on it keeps the JESD mode choices in step with the link count, and the PLL
 * inputs in step with the synthesizer switch. When the wizard action runs, it copies the collected
 * values into the device's "Setup" sequence, provided that sequence is an
 * AD9135BoardSetupSequence. It then executes the sequence under a wait cursor and reports whether
 * it ran. Initialize must come first, because the parameter list is null until then.
 */
namespace Board.AD9135
{
    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Evaluation.Wizard;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DortaTor.Csa.Evaluation.Wizard.ViewModels;
    using DortaTor.Csa.Evaluation.Devices.ViewModels;
    using System.Windows;
    using DortaTor.Csa.UI.Services;
    using DortaTor.Csa.Evaluation.Devices.Sequences;
    using Board.AD9135.Sequences;

    public class InitializationWizardController : IWizardController
    {
        /// <summary>
        /// Flattened parameters of all steps, filled by Initialize; every lookup below searches
        /// this list by Id.
        /// </summary>
        List<WizardStepParameterViewModel> wizardParameters;
        public void Initialize(WizardViewModel wizard)
        {
            wizardParameters = wizard.Steps.SelectMany(s => s.Parameters).ToList();
            // Both rules are applied once here so the starting view already matches the starting
            // values before any change arrives.
            SetModeChoices();
            EnableDisablePllInputs();
        }
        public void Dispose(WizardViewModel wizard)
        {
            //Nothing Disposable, so do nothing
        }
        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
            // Only these two Ids trigger updates; changes to any other parameter are ignored.
            switch (parameter.Id)
            {
                case "SetupLinks":
                    SetModeChoices();
                    break;
                case "enable_synth":
                    EnableDisablePllInputs();
                    break;
            }
        }

        public bool ValidateStep(WizardStepViewModel step)
        {
            // Every step passes validation.
            return true;
        }
        public object StepControl(WizardStepViewModel step)
        {
            // No custom control is supplied for any step.
            return null;
        }
        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            // Returns false without running anything when there is no "Setup" sequence or it is of
            // another type.
            if (wizard.Device.Sequences.TryGetSequence("Setup", out DeviceSequenceTransaction sequence))
            {
                if (sequence is AD9135BoardSetupSequence setupSeq)
                {
                    setupSeq.Context = wizard.Device;
                    setupSeq.DoClockSetup = true;
                    // A link count of 2 means dual link; any other value, such as 1, gives single
                    // link.
                    setupSeq.DualLink = wizardParameters.GetDeviceParameter<int>("SetupLinks").Data == 2;
                    setupSeq.JesdMode = (short)wizardParameters.GetDeviceParameter<int>("SetupJESDmode").Data;
                    setupSeq.Subclass1 = wizardParameters.GetDeviceParameter<bool>("SetupClass1").Data;
                    setupSeq.Interp = wizardParameters.GetDeviceParameter<byte>("SetupInterpolationMode").Data;
                    setupSeq.DacPll = wizardParameters.GetDeviceParameter<bool>("enable_synth").Data;
                    // Decimal wizard values are converted to the double type the sequence fields
                    // use.
                    setupSeq.RefClk = (double)wizardParameters.GetDeviceParameter<decimal>("RefClk").Data;
                    setupSeq.Fin = (double)wizardParameters.GetDeviceParameter<decimal>("Fin").Data;
                    setupSeq.Fdac = (double)wizardParameters.GetDeviceParameter<decimal>("FDAC").Data;

                    // The using block restores the cursor after execution, even if an exception
                    // leaves the block.
                    using (new WaitCursor())
                    {
                        setupSeq.Command.Execute(null);
                        setupSeq.TryThrow();
                    }
                    return true;
                }
            }
            return false;
        }
        private void SetModeChoices()
        {
            var setupLinks = wizardParameters.GetDeviceParameterViewModel<int>("SetupLinks");
            // The mode is looked up only when the links parameter exists, so a missing one skips
            // the whole rule.
            var setupMode = setupLinks == null ? null : wizardParameters.GetDeviceParameterViewModel<int>("SetupJESDmode");
            if (setupMode?.Validator is DortaTor.Csa.Validation.ViewModels.EnumerationValidationViewModel<int> modeRestrictions)
            {
                // One link allows every JESD mode; any other count, such as 2, limits the choices
                // to modes up to 10.
                if(setupLinks.ParameterValue == 1)
                {
                    modeRestrictions.ValueChoicesFilter = null;
                }
                else
                {
                    // Clamping first turns a current mode such as 12 into 10, so the value stays
                    // inside the filtered choices.
                    setupMode.ParameterValue = Math.Min(setupMode.ParameterValue, 10);
                    modeRestrictions.ValueChoicesFilter = element => element.Value <= 10;
                }
            }
        }
        private void EnableDisablePllInputs()
        {
            // No null checks here: "enable_synth", "RefClk" and "Fin" must all be present in the
            // list.
            var pllEnabled = wizardParameters.GetDeviceParameterViewModel<bool>("enable_synth").ParameterValue;
            // RefClk and Fin are editable only while the synthesizer is enabled.
            wizardParameters.GetDeviceParameterViewModel<decimal>("RefClk").ParameterIsEnabled = pllEnabled;
            wizardParameters.GetDeviceParameterViewModel<decimal>("Fin").ParameterIsEnabled = pllEnabled;
        }
    }
}
