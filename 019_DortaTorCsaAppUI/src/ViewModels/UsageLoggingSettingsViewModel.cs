/*
 * Edits the usage-logging opt-in choice. The choice is kept in a working field until OK, then
 * written to the settings and saved. A metric is logged when the saved choice differs from the
 * last known one or none was known, and Finished is raised. An IOException during this is caught
 * and stored in ErrorMessage, and Finished is not raised.
 */
using System;
using System.IO;
using DortaTor.Csa.App.Profiling.Interfaces;
using DortaTor.Csa.App.Profiling.Metrics;
using DortaTor.Csa.Evaluation.Usage;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.UI.Enumerations;
using DortaTor.Csa.UI.Views;

namespace DortaTor.Csa.App.UI.ViewModels
{
    public class UsageLoggingSettingsViewModel : ViewModelBase
    {
        #region Events

        public event EventHandler Finished;
        #endregion

        private readonly IUsageLoggingSettings settings;
        /// <summary>
        /// Null on first use, so the first successful OK always logs an opt-in metric.
        /// </summary>
        private bool? userWasOptedIn;

        /// <summary>
        /// Cached value of settings.UserOptedIn.
        /// </summary>        
        private bool userOptedIn;

        public UsageLoggingSettingsViewModel(IUsageLoggingSettings settings)

        {
            ValidationExtensions.AssertNotNull(settings, nameof(settings));
            this.settings = settings;

            // On first use the working value stays false and no previous choice is recorded.
            if (!settings.IsFirstUse)
            {
                userWasOptedIn = settings.UserOptedIn;
                userOptedIn = settings.UserOptedIn;
            }

            OkCommand = new Command(o => true, o => Finish(o));
            // Null when the privacy statement file is missing, which lets the view hide the link.
            ShowPrivacyStatementCommand = !File.Exists(settings.PrivacyStatementPath) ? null : new Command(o => true, o => ShowPrivacyStatement());
        }

        public bool IsPrivacyStatementNew
        {
            get
            {
                return settings.IsPrivacyStatementNew;
            }
        }

        public bool UserOptedIn
        {
            get
            {
                return userOptedIn;
            }
            set
            {
                if (userOptedIn == value)
                {
                    return;
                }

                userOptedIn = value;
                OnPropertyChanged(nameof(UserOptedIn));
            }
        }

        /// <summary>
        /// Set if an error occurs in Save.
        /// </summary>
        public string ErrorMessage { get; private set; }

        public Command ShowPrivacyStatementCommand { get; private set; }

        public Command OkCommand { get; private set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ShowPrivacyStatementCommand?.Dispose();
                ShowPrivacyStatementCommand = null;

                OkCommand?.Dispose();
                OkCommand = null;
            }

            base.Dispose(disposing);
        }

        private void ShowPrivacyStatement()
        {
            var fileViewer = new FileViewer(RuntimeEnvironment.ApplicationProductName + ": Privacy Statement", this.settings.PrivacyStatementPath, FileViewerFileFormat.PlainText, false);
            fileViewer.ShowDialog();
        }

        private void Finish(object o)
        {
            try
            {
                var explicitRequest = false;
                if (o != null)
                {
                    // The command parameter counts as explicit only if it parses as true ("True"
                    // or "true"); a failed parse leaves false.
                    bool.TryParse(o.ToString(), out explicitRequest );
                }

                // An explicit request keeps the stored setting and discards the edit. Otherwise
                // the working value is applied, e.g. stored false with the box ticked saves true.
                this.settings.UserOptedIn = explicitRequest ? this.settings.UserOptedIn : this.UserOptedIn;
                // Syncs the working value with what will be saved, raising notification if it
                // differs.
                this.UserOptedIn = this.settings.UserOptedIn;

                this.settings.Save();

                // logging
                if ((!userWasOptedIn.HasValue) ||
                    (settings.UserOptedIn != userWasOptedIn.Value))
                {
                    UsageLogger.LogUsage(new UserOptInMetric(settings.UserOptedIn));
                }
                
                // Cache (for logging when changes are made (i.e. just above))
                userWasOptedIn = settings.UserOptedIn;

                // Reached only after Save succeeds; an IOException skips it and leaves the dialog
                // open with ErrorMessage set.
                EventArgs.Empty.Raise(this, ref Finished);
            }
            catch (IOException exception)
            {
                ErrorMessage = exception.Message;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }
    }
}
