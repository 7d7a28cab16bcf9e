/*
 * Provides an editable view of a wizard on top of WizardViewModel. It copies the base Steps into
 * its own observable collection and subscribes to each step's WizardStepUpdated event. Adding,
 * removing or moving a step changes only that local collection, then UpdateStepIndices has every
 * step refresh its parameter position index and raises OnWizardUpdated once. Step events and the
 * two button flags also lead to OnWizardUpdated. Dispose removes the step handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Events;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.UI.Controls;
using System.Collections.ObjectModel;

namespace DortaTor.Csa.Evaluation.Wizard.ViewModels
{
    public class EditableWizardViewModel : WizardViewModel
    {
        private ObservableCollection<WizardStepViewModel> steps = new ObservableCollection<WizardStepViewModel>();
        private bool showSubmitButton = true;
        private bool showSummaryButton = true;

        public EditableWizardViewModel(IDevice device, Wizard wizard, IMessageBoxService messageBoxService, EventMediator mediator) : base(device, wizard, messageBoxService, mediator)
        {
            device.AssertNotNull(nameof(device));
            wizard.AssertNotNull(nameof(wizard));
            mediator.AssertNotNull(nameof(mediator));
            // The message box service is required only when the wizard is not shown as a popup.
            if (IsPopup == false)
            {
                messageBoxService.AssertNotNull(nameof(messageBoxService));
            }

            // The initialization wizard and the popup wizard read separate button settings from
            // the same Wizard object.
            if (IsInitializationWizard)
            {
                ShowSubmitButton = wizard.ShowInitSubmitButton;
                ShowSummaryButton = wizard.ShowInitSummaryButton;
            }
            else
            {
                ShowSubmitButton = wizard.ShowPopupSubmitButton;
                ShowSummaryButton = wizard.ShowPopupSummaryButton;
            }
            // Both commands can run only while a Device is set.
            AddWizardStepCommand = new Command(this, o => Device != null, o => AddWizardStep());
            RemoveWizardStepCommand = new Command(this, o => Device != null, o => RemoveWizardStep(o as WizardStepViewModel));
            // ToList takes a snapshot, so later edits to the local collection do not change the
            // base Steps sequence.
            steps.AddRange(Steps.ToList());
            steps.ForEach(s => s.WizardStepUpdated += WizardStepUpdated);
        }

        /// <summary>
        /// With this constructor both commands stay null and the step collection stays empty.
        /// </summary>
        public EditableWizardViewModel()
        {
        }

        public Command AddWizardStepCommand { get; }
        public Command RemoveWizardStepCommand { get; }

        /// <summary>
        /// Flag to show/hide submit button for the current wizard.
        /// </summary>
        public bool ShowSubmitButton
        {
            get { return showSubmitButton; }
            set
            {
                // OnWizardUpdated is raised only when SetPropertyValue reports a change, so
                // setting the same value again raises nothing.
                if (SetPropertyValue(ref showSubmitButton, value))
                {
                    OnWizardUpdated();
                }
            }
        }

        /// <summary>
        /// Flag to show/hide summary button for the current wizard.
        /// </summary>
        public bool ShowSummaryButton
        {
            get { return showSummaryButton; }
            set
            {
                if (SetPropertyValue(ref showSummaryButton, value))
                {
                    OnWizardUpdated();
                }
            }
        }

        public ObservableCollection<WizardStepViewModel> ModifiableWizardSteps => steps;

        public IEnumerable<WizardNavigationSequence> WizardNavSequences
        {
            get
            {
                // A new list of the two sequence options is built on every read.
                return new List<WizardNavigationSequence>()
                {
                    WizardNavigationSequence.Random,
                    WizardNavigationSequence.Ordered
                };
            }
        }

        /// <summary>
        /// A true direction moves the step one place toward index 0. For example, a step at index 2
        /// goes to 1, and a step already at 0 stays put because -1 is out of range.
        /// </summary>
        public void MoveWizardStep(WizardStepViewModel stepViewModel, bool direction)
        {
            var currentIndex = GetWizardStepPositionIndex(stepViewModel);
            var newIndex = direction ? currentIndex - 1 : currentIndex + 1;
            if (newIndex >= 0 && newIndex < steps.Count)
            {
                steps.Move(currentIndex, newIndex);
                UpdateStepIndices();
            }
        }

        public int GetWizardStepPositionIndex(WizardStepViewModel stepViewModel)
        {
            return steps.IndexOf(stepViewModel);
        }

        public void SetWizardStepPositionIndex(WizardStepViewModel stepViewModel, int newIndex)
        {
            var currentIndex = GetWizardStepPositionIndex(stepViewModel);
            // A negative index skips the move, but the step indices are still refreshed. An index
            // past the end is clamped: with 4 steps, 9 becomes 3.
            if (newIndex >= 0)
            {
                if (newIndex > steps.Count - 1)
                {
                    newIndex = steps.Count - 1;
                }
                steps.Move(currentIndex, newIndex);
            }

            UpdateStepIndices();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaching the handlers stops the steps from calling back into this view model
                // after disposal.
                steps.ForEach(step => step.WizardStepUpdated -= WizardStepUpdated);
            }

            base.Dispose(disposing);
        }

        private void AddWizardStep()
        {
            var firstParameter = Device.Parameters.FirstOrDefault();
            // If the device has no parameters, no step is added.
            if (firstParameter == null)
            {
                return;
            }
            // The new step starts with a single parameter that points at the device's first
            // parameter.
            var newStep = new WizardStep("New Step", Loader.StepExpandedPreference.Expanded, String.Empty,
                new WizardStepParameter[] { new WizardStepParameter(firstParameter.UniqueId, firstParameter.Name, "None", false, 3.ToString()) });
            var newStepViewModel = new WizardStepViewModel(this, newStep);

            steps.Add(newStepViewModel);
            // The handler is attached so that later edits to this step reach OnWizardUpdated.
            newStepViewModel.WizardStepUpdated += WizardStepUpdated;
            OnPropertyChanged(nameof(ModifiableWizardSteps));
            UpdateStepIndices();
        }

        private void WizardStepUpdated(object sender, EventArgs e)
        {
            OnWizardUpdated();
        }

        private void RemoveWizardStep(WizardStepViewModel wizardStep)
        {
            steps.Remove(wizardStep);
            // The handler is removed along with the step, so a removed step no longer triggers
            // wizard updates.
            wizardStep.WizardStepUpdated -= WizardStepUpdated;
            OnPropertyChanged(nameof(ModifiableWizardSteps));
            UpdateStepIndices();
        }

        private void UpdateStepIndices()
        {
            // Each step refreshes its parameter position index after any change in order or count,
            // and then one wizard update is raised for the whole change.
            steps.ForEach(step => step.UpdateWizardStepParameterPositionIndex());
            OnWizardUpdated();
        }
    }
}
