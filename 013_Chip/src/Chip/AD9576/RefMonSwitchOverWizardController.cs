/*
 * Drives a reference-monitor and switchover wizard by showing or hiding its steps according to the
 * user's current choices. Initialize caches the step list and a flat list of every step's
 * parameters, looks up the named parameters once, then runs ParameterDataChanged so the layout
 * matches the starting values before any edit. Each later parameter change works out every step's
 * expanded state again from scratch, so the layout depends only on the current values, not on
 * which parameter changed.
 */
using System.Collections.Generic;
using System.Linq;
using RENDABEX.Evaluation;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Transactions;
using System.Threading;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.MemoryMap;
using System.Numerics;
using System.Diagnostics.CodeAnalysis;

namespace Chip.AD9576
{
    class RefMonSwitchOverWizardController : IWizardController
    {
        private WizardViewModel _wizard;
        private List<WizardStepViewModel> _steps;


        //Wizard Parameters
        private List<WizardStepParameterViewModel> wizardParameters;

        WizardStepParameterViewModel ref_so_ctrl;
        WizardStepParameterViewModel soft_refsel;
        WizardStepParameterViewModel pin_refsel;
        WizardStepParameterViewModel enableRefMon;
        WizardStepParameterViewModel mclkFreq;
        WizardStepParameterViewModel mclk8kMode;
        WizardStepParameterViewModel monitoredFreq;
        WizardStepParameterViewModel errorWindow;


        public void Initialize(DortaTor.Csa.Evaluation.Wizard.ViewModels.WizardViewModel wizard)
        {
            _wizard = wizard;
            _steps = wizard.Steps.ToList();
            // The parameters are flattened once so that later lookups by name do not have to walk
            // each step again.
            wizardParameters = wizard.Steps.SelectMany(s => s.Parameters).ToList();

            //Setup the wizard parameters
            enableRefMon = wizardParameters.GetWizardParameter("Enable_REFMON");
            mclkFreq = wizardParameters.GetWizardParameter("MCLK_Freq");
            mclk8kMode = wizardParameters.GetWizardParameter("MCLK_8K_Mode");
            monitoredFreq = wizardParameters.GetWizardParameter("Monitored_Freq");
            errorWindow = wizardParameters.GetWizardParameter("Error_Window");
            ref_so_ctrl = wizardParameters.GetWizardParameter("Ref_Switchover_Mode");
            soft_refsel = wizardParameters.GetWizardParameter("Soft_REF_SEL");
            pin_refsel = wizardParameters.GetWizardParameter("REF_SEL_Pin");

            // Runs the layout pass once at start-up; ParameterDataChanged never reads its
            // argument, so the choice of parameter passed here has no effect.
            ParameterDataChanged(soft_refsel);
        }

        public void Dispose(DortaTor.Csa.Evaluation.Wizard.ViewModels.WizardViewModel wizard)
        {
        }

        public bool ExecuteWizardAction(DortaTor.Csa.Evaluation.Wizard.ViewModels.WizardViewModel wizard)
        {
            return false;
        }

        public void ParameterDataChanged(DortaTor.Csa.Evaluation.Wizard.ViewModels.WizardStepParameterViewModel parameter)
        {
            //////////////////////////////////////////////////////
            //This section show/hides the ref switching method
            //The user can select either SW or PIN or AUTO
            bool enable = enableRefMon.GetParameterValue<bool>();
            bool enable8kMode = mclk8kMode.GetParameterValue<bool>();

            // Steps are matched by their exact display name; if a name is absent, FirstOrDefault
            // yields null and the property assignments below throw.
            WizardStepViewModel monitorStep = _steps.FirstOrDefault(s => s.Name== "Monitor Settings");
            WizardStepViewModel ref2Step = _steps.FirstOrDefault(s => s.Name == "Ref2 Frequency");

            // The switchover mode is read as an index: 0 expands the Manual (Pin) step, 1 expands
            // Manual (SW), and 2 or any other value collapses both.
            int method = ref_so_ctrl.GetParameterValue<int>();

            WizardStepViewModel manstepvm = _steps.FirstOrDefault(s => s.Name == "Manual (SW)");
            WizardStepViewModel manstepPin = _steps.FirstOrDefault(s => s.Name == "Manual (Pin)");

            //Don't allow changing the pin sensitivity for now.
            manstepPin.IsEnabled = false;

            switch (method)
            {
                case 0:
                    manstepvm.IsExpanded = false;
                    manstepPin.IsExpanded = true;
                    break;
                case 1:
                    manstepvm.IsExpanded = true;
                    manstepPin.IsExpanded = false;
                    break;
                case 2:
                    manstepvm.IsExpanded = false;
                    manstepPin.IsExpanded = false;
                        break;
                default:
                    manstepvm.IsExpanded = false;
                    manstepPin.IsExpanded = false;
                    break;
            }

            monitorStep.IsExpanded = enable;
            // Ref2 Frequency expands only when monitoring is on and 8K mode is off; for example,
            // enable true with 8K true leaves it collapsed while Monitor Settings stays expanded.
            ref2Step.IsExpanded = (enable && (!enable8kMode));
        }

        public object StepControl(DortaTor.Csa.Evaluation.Wizard.ViewModels.WizardStepViewModel step)
        {
            return null;
        }

        /// <summary>
        /// Every step is accepted, so validation never stops the wizard from moving on.
        /// </summary>
        public bool ValidateStep(DortaTor.Csa.Evaluation.Wizard.ViewModels.WizardStepViewModel step)
        {
            return true;
        }
    }
}
