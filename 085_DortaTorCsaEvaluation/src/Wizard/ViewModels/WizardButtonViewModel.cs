/*
 * Adapts a WizardButton for binding and hands its clicks to the wizard. The label, image, glyph
 * flag, tooltip, action sequence name and after-click label are read from the button, and the
 * first three are also written back to it. The command calls Click, which passes this view model
 * to the wizard's ProcessButtonClick.
 */
using DortaTor.Csa.UI.Controls;

namespace DortaTor.Csa.Evaluation.Wizard.ViewModels
{
    /// <summary>
    /// A button of a wizard: shows the <see cref="WizardButton"/> it is made from and hands its click to the wizard.
    /// </summary>
    public class WizardButtonViewModel : ViewModelBase
    {
        private readonly WizardButton button;
        /// <summary>
        /// Visibility and enablement are kept on this view model rather than on the WizardButton,
        /// and both start true.
        /// </summary>
        private bool isVisible = true;
        private bool isEnabled = true;

        public WizardButtonViewModel(WizardViewModel wizard, WizardButton button)
        {
            wizard.AssertNotNull(nameof(wizard));
            button.AssertNotNull(nameof(button));
            this.Wizard = wizard;
            this.button = button;
            // CanExecute reads IsEnabled each time it is asked, so a disabled button also blocks
            // its command.
            this.Command = new Command(this, o => this.IsEnabled, o => this.Click());
        }

        public WizardViewModel Wizard { get; }

        public Command Command { get; }

        public string Label
        {
            get => this.button.Label;
            set
            {
                // Only a changed label is written and announced; the image and glyph setters below
                // write and raise a change on every set, even with an equal value.
                if (this.button.Label != value)
                {
                    this.button.Label = value;
                    this.OnPropertyChanged(nameof(this.Label));
                }
            }
        }

        public string AfterClickLabel => this.button.AfterClickLabel;

        public string ActionSequenceName => this.button.ActionSequenceName;

        public string Tooltip => this.button.Tooltip;

        public string ImageSource
        {
            get => this.button.ImageSource;
            set
            {
                this.button.ImageSource = value;
                this.OnPropertyChanged(nameof(this.ImageSource));
            }
        }

        public bool UseGlyph
        {
            get => this.button.UseGlyph;
            set
            {
                this.button.UseGlyph = value;
                this.OnPropertyChanged(nameof(this.UseGlyph));
            }
        }

        public bool IsVisible
        {
            get => this.isVisible;
            set => this.SetPropertyValue(ref this.isVisible, value, nameof(this.IsVisible));
        }

        public bool IsEnabled
        {
            get => this.isEnabled;
            set => this.SetPropertyValue(ref this.isEnabled, value, nameof(this.IsEnabled));
        }

        /// <summary>
        /// Runs the button's action through its wizard.
        /// </summary>
        public void Click()
        {
            this.Wizard.ProcessButtonClick(this);
        }
    }
}
