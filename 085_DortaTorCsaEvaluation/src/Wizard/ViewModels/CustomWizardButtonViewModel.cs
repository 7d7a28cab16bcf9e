/*
 * Holds a custom wizard button's deferred-parameter-override flag for binding: the constructor
 * copies it once from the button, and the setter raises a change notification without writing back
 * to the button.
 */
namespace DortaTor.Csa.Evaluation.Wizard.ViewModels
{
    /// <summary>
    /// View model for the CustomWizardButton.
    /// This button adds an option to control the deferred parameter override behavior.
    /// </summary>
    public class CustomWizardButtonViewModel : WizardButtonViewModel
    {
        private bool applyDeferredParametersOverride;

        public CustomWizardButtonViewModel(WizardViewModel wizard, CustomWizardButton button) : base(wizard, button)
        {
            // Snapshot taken at construction, so later changes on the button do not reach this
            // view model.
            this.applyDeferredParametersOverride = button.ApplyDeferredParametersOverride;
        }

        public bool ApplyDeferredParametersOverride
        {
            get
            {
                return this.applyDeferredParametersOverride;
            }
            set
            {
                // Assigning the current value again does nothing, so no redundant PropertyChanged
                // is raised.
                if (this.applyDeferredParametersOverride != value)
                {
                    this.applyDeferredParametersOverride = value;
                    this.OnPropertyChanged("ApplyDeferredParametersOverride");
                }
            }
        }
    }
}
