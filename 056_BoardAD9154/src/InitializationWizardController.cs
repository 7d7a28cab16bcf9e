/*
 * Runs the AD9154 initialization wizard. Initialize flattens every step's parameters into one
 * list, then keeps the JESD mode choices and the RefClk/Fin enabled state in step with the
 * "SetupLinks" and "enable_synth" values as they change. When the action button is pressed, the
 * parameter values are copied onto the device's "Setup" sequence, which is then executed under a
 * wait cursor. Initialize must run first, because the helpers and the action read the flattened
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Services;

using DortaTor.Csa.Validation.ViewModels;
using DortaTor.Csa.Objects;
using Board.AD9154.Sequences;

namespace Board.AD9154
{
    public class InitializationWizardController : IWizardController
    {
        /// <summary>
        /// Parameters from all wizard steps in one list. It is filled by Initialize and searched by
        /// id by the helpers and the action.
        /// </summary>
        List<WizardStepParameterViewModel> wizardParameters;

        /// <summary>
        /// Initializes the Wizard controller <see cref="InitializationWizardController"/>.
        /// </summary>
        public void Initialize (WizardViewModel wizard)
        {
            // Get a list of all the wizard step parameters
            wizardParameters = wizard.Steps.SelectMany (s => s.Parameters).ToList ();
            // Set up mode choices based on the SetupLinks
            SetModeChoices ();
            // Applies the starting "enable_synth" value once, so RefClk and Fin begin in the
            // matching enabled state.
            EnableDisablePllInputs();
        }

        //Clean up
        public void Dispose (WizardViewModel wizard)
        {
        }
                
        public void ParameterDataChanged (WizardStepParameterViewModel parameter)
        {
            // Only these two ids affect other parameters. Changes to any other parameter are
            // ignored here.
            switch (parameter.Id)
            {
                case "SetupLinks":
                    SetModeChoices ();
                    break;
                case "enable_synth":
                    EnableDisablePllInputs();
                    break;                    
            }
        }
        
        public bool ValidateStep(WizardStepViewModel step)
        {
            // Every step is accepted as it stands.
            return true;
        }

        public object StepControl(WizardStepViewModel step)
        {
            return null;
        }

        /// <summary>
        /// Occurs when the wizard Action button is clicked.
        /// </summary>
        /// <param name="wizard">Wizard viewmodel being executed.</param>
        /// <returns>Whether to allow step completed event dialog to appear at wizard completion.</returns>
        public bool ExecuteWizardAction (WizardViewModel wizard)
        {
            // If there is no "Setup" sequence, or it is not an AD9154BoardSetupSequence, nothing
            // runs and the method returns false.
            if (wizard.Device.Sequences.TryGetSequence
                ("Setup", out DeviceSequenceTransaction seq) &&
                    seq is AD9154BoardSetupSequence mySequence)
            {
                mySequence.Context = wizard.Device;
                mySequence.DoClockSetup = true;
                // A "SetupLinks" value of 2 selects dual link. Any other value gives single link.
                mySequence.DualLink = wizardParameters.GetDeviceParameter<int>("SetupLinks").Data == 2;
                mySequence.JesdMode = (Int16)wizardParameters.GetDeviceParameter<int>("SetupJESDmode").Data;
                mySequence.Subclass1 = wizardParameters.GetDeviceParameter<bool>("SetupClass1").Data;
                mySequence.Interp = wizardParameters.GetDeviceParameter<byte>("SetupInterpolationMode").Data;
                mySequence.DacPll = wizardParameters.GetDeviceParameter<bool>("enable_synth").Data;
                mySequence.RefClk = (double)wizardParameters.GetDeviceParameter<decimal> ("RefClk").Data;
                mySequence.Fin = (double)wizardParameters.GetDeviceParameter<decimal>("Fin").Data;
                mySequence.Fdac = (double)wizardParameters.GetDeviceParameter<decimal>("FDAC").Data;

                // Execute the initialization sequence
                using (new WaitCursor())
                {
                    mySequence.Command.Execute (null);

                    // Rethrow any error raised by the transaction.
                    mySequence.TryThrow ();
                }
                return true; //indicate that the operation completed
            }
            return false;
        }
        
        #region Helpers
        void SetModeChoices ()
        {
            var links = wizardParameters.GetDeviceParameterViewModel<int> ("SetupLinks");
            // The JESD mode is looked up only when the links parameter exists. A null validator
            // therefore means a parameter is missing or its validator is not an int enumeration,
            // and then nothing changes.
            var jesdMode = links == null
                ? null : wizardParameters.GetDeviceParameterViewModel<int> ("SetupJESDmode");
            // The validator for the 'SetupJESDmode' controls the choices for the mode
            var validator = jesdMode?.Validator as EnumerationValidationViewModel<int>;
            // With one link, every JESD mode is offered. With any other link count, modes below 4
            // are hidden and the current mode is raised to at least 4. For example, mode 2 becomes
            // 4 and mode 6 stays 6.
            if (validator != null && links.ParameterValue == 1)
            {
                validator.ValueChoicesFilter = null;
            }
            else if (validator != null)
            {
                jesdMode.ParameterValue = System.Math.Max(jesdMode.ParameterValue, 4);
                validator.ValueChoicesFilter = element => element.Value >= 4;
            }
        }

        void EnableDisablePllInputs()
        {
            // RefClk and Fin can be edited only while "enable_synth" is true. These lookups expect
            // all three parameters to be present.
            bool enable = wizardParameters.GetDeviceParameterViewModel<bool>("enable_synth").ParameterValue;
            wizardParameters.GetDeviceParameterViewModel<decimal>("RefClk").ParameterIsEnabled = enable;
            wizardParameters.GetDeviceParameterViewModel<decimal>("Fin").ParameterIsEnabled = enable;
        }

        #endregion

    }
}
