/*
 * Drives the analog-input wizard. Initialize gathers the parameters of every step, switches off
 * deferred reads and writes on each one, and locates the capture chip. ExecuteWizardAction then
 * calls WriteAinToChip on that chip, so Initialize must run first because it is the only place
 * chip is assigned.
 */
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace Chip.AD9694
{
    public class AnalogInputsWizardController : IWizardController
    {
        private List<WizardStepParameterViewModel> wizardParameters;
        private WizardController abController;
        private WizardController cdController;
        private WizardController masterController;
        private AD9694CaptureChip chip;

        public AnalogInputsWizardController()
        {
        }

        public void Initialize(WizardViewModel wizard)
        {
            wizardParameters = wizard.Steps.SelectMany(s => s.Parameters).ToList();
            wizardParameters.Select(p => p.ParameterViewModel).ForEach(p =>
            {
                p.DeferredRead = false;
                p.DeferredWrite = false;
            });

            // The wizard's device may be the chip itself or a parent device, and in the parent
            // case its first child is tried. First() throws InvalidOperationException when there
            // are no children, and the as cast leaves chip null if that child is another type.
            this.chip = wizard.Device as AD9694CaptureChip;
            if(this.chip == null)
            {
                chip = wizard.Device.ChildDevices.First() as AD9694CaptureChip;

            }

        }

        public void Dispose(WizardViewModel wizard)
        {
        }

        /// <summary>
        /// Returns true whatever WriteAinToChip does, so the caller always sees success.
        /// </summary>
        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            chip.WriteAinToChip();
            return true;
        }

        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
        }

        public object StepControl(WizardStepViewModel step)
        {
            return null;
        }

        /// <summary>
        /// Every step passes without any check of its parameters.
        /// </summary>
        public bool ValidateStep(WizardStepViewModel step)
        {
            return true;
        }
    }
}
