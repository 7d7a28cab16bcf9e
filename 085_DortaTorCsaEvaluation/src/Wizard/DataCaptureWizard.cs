using System.ComponentModel;

namespace DortaTor.Csa.Evaluation.Wizard
{
    /// <summary>
    /// A wizard for capturing data.
    /// </summary>
    public class DataCaptureWizard : Wizard
    {
        private bool showRunOnceButton = true;
        private bool showRunContinuousButton = true;
        private string runOnceDefaultLabel = "Run Once";
        private string runContinuousDefaultLabel = "Run Continuously";

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCaptureWizard"/> class.
        /// </summary>
        /// <param name="uniqueId">Unique id for the wizard.</param>
        /// <param name="title">Title for the wizard.</param>
        /// <param name="width">Width provided to wizard's control.</param>
        /// <param name="navigation">Defines if the wizard should follow a strict or random step navigation sequence.</param>
        /// <param name="steps">A list of wizard step for the wizard step collection.</param>
        public DataCaptureWizard(string uniqueId, string title, int width, WizardNavigationSequence navigation, params WizardStep[] steps)
            : base(uniqueId, title, width, navigation, false, steps)
        {
            // The label comes from the RunOnceDefaultLabel property. The field initializer has
            // already run, so this is the initial label. The RunOnceDefaultLabel setter below
            // never touches this button, so a later change to it does not relabel the button.
            this.RunOnceButton = new WizardButton(RunOnceDefaultLabel, "e200", true)
            {
                AfterClickLabel = "Cancel",
            };

            // Same as the run-once button: the starting label is taken from
            // RunContinuousDefaultLabel at construction only. The RunContinuousDefaultLabel setter
            // does not update this button.
            this.ContinuousRunButton = new WizardButton(RunContinuousDefaultLabel, "e103", true)
            {
                AfterClickLabel = "Stop Capture",
            };
        }

        /// <inheritdoc cref="INotifyPropertyChanged"/>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the button used to run data capture once.
        /// </summary>
        public WizardButton RunOnceButton { get; protected set; }

        /// <summary>
        /// Gets the button used to run data capture continuously.
        /// </summary>
        public WizardButton ContinuousRunButton { get; protected set; }

        /// <summary>
        /// Gets or sets a value indicating whether the RunOnce button is visible.
        /// </summary>
        public bool ShowRunOnceButton
        {
            get => this.showRunOnceButton;

            set
            {
                // PropertyChanged is raised only on an actual change, so setting the same value
                // again does not refresh bindings.
                if (this.ShowRunOnceButton != value)
                {
                    this.showRunOnceButton = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.ShowRunOnceButton)));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the ContinuousRun button is visible.
        /// </summary>
        public bool ShowRunContinuousButton
        {
            get => this.showRunContinuousButton;

            set
            {
                // Same change guard as ShowRunOnceButton: a repeated value raises no event.
                if (this.showRunContinuousButton != value)
                {
                    this.showRunContinuousButton = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.ShowRunContinuousButton)));
                }
            }
        }

        /// <summary>
        /// Gets or sets the label used for the RunOnce button when no overriding label has been set.
        /// </summary>
        public string RunOnceDefaultLabel
        {
            get => this.runOnceDefaultLabel;

            set
            {
                // Only a label that differs from the current one is stored and announced; setting
                // the same text again is a no-op.
                if (!this.runOnceDefaultLabel.EqualsOrdinal(value))
                {
                    this.runOnceDefaultLabel = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.RunOnceDefaultLabel)));
                }
            }
        }

        /// <summary>
        /// Gets or sets the label used for the ContinuousRun button when no overriding label has been set.
        /// </summary>
        public string RunContinuousDefaultLabel
        {
            get => this.runContinuousDefaultLabel;

            set
            {
                // As with RunOnceDefaultLabel, this only changes the stored default and raises the
                // event; ContinuousRunButton keeps whatever label it already has.
                if (!this.runContinuousDefaultLabel.EqualsOrdinal(value))
                {
                    this.runContinuousDefaultLabel = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.RunContinuousDefaultLabel)));
                }
            }
        }
    }
}
