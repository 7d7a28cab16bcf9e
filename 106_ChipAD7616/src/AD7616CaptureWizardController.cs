using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Services;

namespace Chip.AD7616
{
    /// <summary>
    /// Wizard controller for the capture application.
    /// </summary>
    public class AD7616CaptureWizardController : IWizardController
    {
        /// <summary>
        /// Built once in Initialize from every step's parameters; nothing else in this class reads
        /// it.
        /// </summary>
        private List<WizardStepParameterViewModel> wizardParameters;

        /// <summary>
        /// Initializes the specified wizard.
        /// </summary>
        /// <param name="wizard">The wizard.</param>
        public void Initialize(WizardViewModel wizard)
        {
            // Flattens the parameters of all steps so the read and write settings below reach
            // every step, not only the current one.
            this.wizardParameters = wizard.Steps.SelectMany(s => s.Parameters).ToList();
            this.wizardParameters.ForEach(p =>
            {
                // With deferral off, each edit in the wizard is read from and written to the
                // device straight away instead of waiting for a later commit.
                p.ParameterViewModel.DeferredRead = false;
                p.ParameterViewModel.DeferredWrite = false;
            });
        }

        /// <summary>
        /// Disposes the specified wizard.
        /// </summary>
        /// <param name="wizard">The wizard.</param>
        public void Dispose(WizardViewModel wizard)
        {
        }

        /// <summary>
        /// Parameters the data changed.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
        }

        /// <summary>
        /// Validates the step.
        /// </summary>
        /// <param name="step">The step.</param>
        /// <returns></returns>
        public bool ValidateStep(WizardStepViewModel step)
        {
            // Every step is accepted; no step holds back the wizard.
            return true;
        }

        /// <summary>
        /// Steps the control.
        /// </summary>
        /// <param name="step">The step.</param>
        /// <returns>Custom control to display the step.</returns>
        public object StepControl(WizardStepViewModel step)
        {
            // Null leaves each step with the wizard's default view.
            return null;
        }

        /// <summary>
        /// Executes the wizard action.
        /// </summary>
        /// <param name="wizard">The wizard.</param>
        /// <returns>
        ///   <c>true</c> if successful; otherwise, <c>false</c>.
        /// </returns>
        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            // Execute the capture sequence.
            DeviceSequenceTransaction transaction;
            // A device without a "CaptureToFile" sequence makes the action report failure rather
            // than throw.
            if (wizard.Device.Sequences.TryGetSequence("CaptureToFile", out transaction))
            {
                using (new WaitCursor())
                {
                    TransactionManager.ExecuteTransaction(transaction);
                    // Any error recorded by the transaction is raised here, so true is returned
                    // only when the sequence ran without one.
                    transaction.TryThrow();
                }
                return true;
            }

            // Reached only when the sequence is missing.
            return false;
        }
    }
}
