using DortaTor.Csa;
using DortaTor.Csa.ExternalProcesses;
using DortaTor.Csa.UI.Commands;
using DortaTor.Csa.UI.Controls;
using System;
using System.Windows.Input;

namespace Board.LegacyQevModules
{
    /// <summary>
    /// View Model for connecting a Legacy QEV Modules
    /// </summary>
    public class LegacyQevModulesViewModel : ViewModelBase
    {
        #region Private Members
        private LegacyQevModulesModel model;
        private string okButtonText = string.Empty;
        private bool okButtonVisible = true;
        private string cancelButtonText = string.Empty;
        private bool cancelButtonVisible = true;
        private string messageText;
        private readonly Command okButtonCommand;
        private readonly Command cancelButtonCommand;
        private readonly ReportIssueCommand reportIssueCommand;
        private int progressBarProgress;
        private bool progressBarVisible;
        private bool reportIssueButtonVisible;
        private bool disposedValue;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves the model and all commands null, so binding to the button commands yields
        /// nothing, and SetClassId, SetClassIdAndName or Dispose throw on the null model.
        /// </summary>
        public LegacyQevModulesViewModel()
        {
        }
    
        public LegacyQevModulesViewModel(ReportIssueCommand reportIssueCommand)
        {
            // The view model owns this model and builds it with concrete dependencies; it is
            // disposed along with the view model.
            this.model = new LegacyQevModulesModel(new QuikEvalFunctionality(), new ExternalProcessFactory(), new DownloaderFactory(), new FileSystem());
            // Always executable; whether OK is offered is governed by OkButtonVisible, which the
            // model's state changes drive.
            this.okButtonCommand = new Command(a => { return true; }, a => this.model.Ok());
            this.cancelButtonCommand = new Command(a => { return true; }, a => this.model.Cancel());
            this.reportIssueCommand = reportIssueCommand;
            // Both subscriptions are undone in Dispose before the model is disposed, so no handler
            // runs against a disposed view model.
            this.model.StateChanged += Model_StateChanged;
            this.model.ProgressChanged += Model_ProgressChanged;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the message shown.
        /// </summary>
        /// <value>
        /// The message test.
        /// </value>
        public string MessageText
        {
            get { return this.messageText; }
            set
            {
                if (this.messageText != value)
                {
                    this.messageText = value;
                    base.OnPropertyChanged("MessageText");
                }
            }
        }

        /// <summary>
        /// Gets or sets the progress bar progress.
        /// </summary>
        /// <value>
        /// The progress bar progress.
        /// </value>
        public int ProgressBarProgress
        {
            get { return this.progressBarProgress; }
            set
            {
                if (this.progressBarProgress != value)
                {
                    this.progressBarProgress = value;
                    base.OnPropertyChanged("ProgressBarProgress");
                }
            }
        }

        /// <summary>
        /// Gets or sets the progress bar visible.
        /// </summary>
        /// <value>
        /// The progress bar visible.
        /// </value>
        public bool ProgressBarVisible
        {
            get { return this.progressBarVisible; }
            set
            {
                if (this.progressBarVisible != value)
                {
                    this.progressBarVisible = value;
                    base.OnPropertyChanged("ProgressBarVisible");
                }
            }
        }


        /// <summary>
        /// Gets or sets the ok button text.
        /// </summary>
        /// <value>
        /// The ok button text.
        /// </value>
        public string OkButtonText
        {
            get { return okButtonText; }
            set
            {
                if (this.okButtonText != value)
                {
                    this.okButtonText = value;
                    base.OnPropertyChanged("OkButtonText");
                }
            }
        }
        /// <summary>
        /// Gets or sets the ok button visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [ok button is visible]; otherwise, <c>false</c>.
        /// </value>
        public bool OkButtonVisible
        {
            get { return okButtonVisible; }
            set
            {
                if (this.okButtonVisible != value)
                {
                    this.okButtonVisible = value;
                    base.OnPropertyChanged("OkButtonVisible");
                }
            }
        }
        /// <summary>
        /// Gets or sets the cancel button text.
        /// </summary>
        /// <value>
        /// The cancel button text.
        /// </value>
        public string CancelButtonText
        {
            get { return cancelButtonText; }
            set
            {
                if (this.cancelButtonText != value)
                {
                    this.cancelButtonText = value;
                    base.OnPropertyChanged("CancelButtonText");
                }
            }
        }
        /// <summary>
        /// Gets or sets the cancel button visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [cancel button is visible]; otherwise, <c>false</c>.
        /// </value>
        public bool CancelButtonVisible
        {
            get { return cancelButtonVisible; }
            set
            {
                if (this.cancelButtonVisible != value)
                {
                    this.cancelButtonVisible = value;
                    base.OnPropertyChanged("CancelButtonVisible");
                }
            }
        }
        /// <summary>
        /// Get Or Sets the report issue button visible.
        /// </summary>
        /// <value>
        /// The report issue button visible.
        /// </value>
        public bool ReportIssueButtonVisible
        {
            get { return this.reportIssueButtonVisible; }
            set
            {
                if (this.reportIssueButtonVisible != value)
                {
                    this.reportIssueButtonVisible = value;
                    base.OnPropertyChanged("ReportIssueButtonVisible");
                }
            }
        }

        /// <summary>
        /// Gets the ok button click.
        /// </summary>
        /// <value>
        /// The ok button click.
        /// </value>
        public ICommand OkButtonClick { get { return this.okButtonCommand; } }

        /// <summary>
        /// Gets the cancel button click.
        /// </summary>
        /// <value>
        /// The cancel button click.
        /// </value>
        public ICommand CancelButtonClick { get { return this.cancelButtonCommand; } }

        /// <summary>
        /// Gets the report issue button click.
        /// </summary>
        /// <value>
        /// The report issue button click.
        /// </value>
        public ICommand ReportIssueButtonClick { get { return this.reportIssueCommand; } }
        #endregion

        #region Public Methods
        /// <summary>
        /// Forwards straight to the model, so it must not be called after Dispose, since the model
        /// is then null.
        /// </summary>
        public void SetClassId(string classId) => this.model.Init(classId);

        public void SetClassIdAndName(string classId, string qevName) => this.model.Init(classId, qevName);

        #endregion

        #region IDisposable Support

        public void Dispose()
        {
            // Clean up managed objects. 
            Dispose(true);
            // Supress gc.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Guarded by disposedValue, so repeated calls are harmless; the model reference is cleared
        /// even when called from a finaliser path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Make sure all external events are removed.
                    this.model.ProgressChanged -= Model_ProgressChanged;
                    // Handlers are detached before model.Dispose so that no events raised during
                    // the model's teardown reach this view model.
                    this.model.StateChanged -= Model_StateChanged;
                    this.model.Dispose();
                    this.cancelButtonCommand.Dispose();
                    this.okButtonCommand.Dispose();
                }
                // Cleared whatever the disposing flag, so any later call through the model fails
                // instead of reaching a disposed object.
                this.model = null;
                disposedValue = true;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Updates the progress bar.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="LegacyQevModelProgressChangedEventArgs"/> instance containing the event data.</param>
        private void Model_ProgressChanged(object sender, LegacyQevModelProgressChangedEventArgs e)
        {
            // Progress arrives as an int and is passed through unchanged, with no clamping to a
            // range.
            ProgressBarProgress = e.Progress;
        }

        /// <summary>
        /// Updates the view based on the model state.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="LegacyQevModelStateChangedEventArgs"/> instance containing the event data.</param>
        private void Model_StateChanged(object sender, LegacyQevModelStateChangedEventArgs e)
        {
            // Each state change fully describes the dialog, so every visible element is rewritten
            // here rather than only the parts that changed.
            this.MessageText = e.Message;
            if (e.ShowProgress)
            {
                // Reset before showing so a new progress phase does not start at the previous
                // phase's last value, for example 100.
                this.ProgressBarProgress = 0;
                this.ProgressBarVisible = true;
            }
            else
            {
                // The last progress value is kept while hidden and cleared only when a later state
                // shows the bar again.
                this.ProgressBarVisible = false;
            }
            // A null button text means "hide the button"; the text falls back to empty so bindings
            // never receive null.
            this.OkButtonText = e.OkButtonText ?? string.Empty;
            this.OkButtonVisible = e.OkButtonText != null;
            this.CancelButtonText = e.CancelButtonText ?? string.Empty;
            this.CancelButtonVisible = e.CancelButtonText != null;
            this.ReportIssueButtonVisible = e.ShowReportIssueButton;
        }
        #endregion
    }
}
