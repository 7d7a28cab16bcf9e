/*
 * Mirrors PackageProvider state for a notification display. It subscribes to the provider's
 * PropertyChanged event. When the restart, downloading, update-availability or download-status
 * property changes, it rebuilds the Status text and raises AreNotifications on the application
 * dispatcher. ShowAvailableUpdates is enabled while updates are available and runs
 * ManagePluginsCommand with PackageState.Update. Dispose removes the event handler, so the
 * provider no longer holds a reference to this view model.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DortaTor.Csa.PackageManagement.Package;
using DortaTor.Csa.PluginManagement.Commands;
using DortaTor.Csa.UI.Controls;
namespace DortaTor.Csa.PluginManagement.ViewModels
{
    public class PluginUpdateNotificationViewModel : ViewModelBase
    {
        private readonly PackageProvider packageProvider;
        private string status;

        public PluginUpdateNotificationViewModel(PackageProvider packageProvider, ManagePluginsCommand managePluginsCommand)
        {
            packageProvider.AssertNotNull("packageProvider");
            managePluginsCommand.AssertNotNull("managePluginsCommand");

            this.packageProvider = packageProvider;
            this.packageProvider.PropertyChanged += PackageProviderOnPropertyChanged;

            ShowAvailableUpdates = new Command(this, o => this.packageProvider.AreUpdatesAvailable, 
                o => managePluginsCommand.Execute(PackageState.Update));

            // Builds the first status from the provider's current state, so Status is set before
            // any change event arrives.
            BuildStatusMessage();
        }

        public string Status
        {
            get { return status; }

            private set
            {
                if (status != value)
                {
                    status = value;
                    OnPropertyChanged(nameof(Status));
                }
            }
        }

        /// <summary>
        /// Computed on each read with no backing field, so changes are signalled by hand in
        /// PackageProviderOnPropertyChanged.
        /// </summary>
        public bool AreNotifications
        {
            get
            {
                return packageProvider.IsDownloading || packageProvider.AreUpdatesAvailable ||
                       packageProvider.IsRestartRequired;
            }
        }

        public ICommand ShowAvailableUpdates { get; private set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                packageProvider.PropertyChanged -= PackageProviderOnPropertyChanged;
            }
            base.Dispose(disposing);
        }

        private void PackageProviderOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Null event arguments give a null name, which matches none of the watched properties
            // and is ignored.
            var propertyChanged = args?.PropertyName;

            if (propertyChanged == nameof(PackageProvider.IsRestartRequired) ||
                propertyChanged == nameof(PackageProvider.IsDownloading) ||
                propertyChanged == nameof(PackageProvider.AreUpdatesAvailable) ||
                propertyChanged == nameof(PackageProvider.DownloadStatus))
            {
                Action action = () =>
                {
                    BuildStatusMessage();
                    OnPropertyChanged(nameof(AreNotifications));
                };

                // Invoke blocks the raising thread until the rebuild and notification have run on
                // the application's dispatcher thread.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, action);
            }
        }

        private void BuildStatusMessage()
        {
            string previousStatus = Status;
            StringBuilder statusBuilder = new StringBuilder(string.Empty);
            // Each message ends with CRLF and the trailing one is trimmed. For example, with
            // updates available and a restart required, Status becomes "ACE plug-in updates are
            // available." CRLF "ACE must be restarted to apply changes."; with no condition set it
            // is an empty string.
            string separator = "\r\n";

            if (packageProvider.AreUpdatesAvailable)
            {
                statusBuilder.AppendFormat("ACE plug-in updates are available.{0}", separator);
            }

            if (packageProvider.IsDownloading)
            {
                // The provider's DownloadStatus text is shown as-is with a period appended.
                statusBuilder.AppendFormat("{0}.{1}", packageProvider.DownloadStatus, separator);
            }

            if (packageProvider.IsRestartRequired)
            {
                statusBuilder.AppendFormat("ACE must be restarted to apply changes.{0}", separator);
            }

            Status = statusBuilder.ToString().TrimEnd(new[] { '\r', '\n' });

            if (Status != previousStatus)
            {
                OnPropertyChanged(nameof(Status));
            }
        }
    }
}
