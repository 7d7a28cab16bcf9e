/*
 * Wraps a package provider and turns its downloading, updates-available and restart-required flags
 * into one status text and one notification flag for the view. The constructor subscribes to the
 * provider's PropertyChanged event. The handler maps provider property names to change
 * notifications for AreNotifications and Status, and queues them on the application dispatcher so
 * listeners receive them on the UI thread. Dispose removes the subscription. ShowAvailableUpdates
 * forwards PackageState.Updates to the manage-plugins command.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DortaTor.Csa.App.Wpf.ManagePlugins.Commands;
using DortaTor.Csa.Package;
using DortaTor.Csa.UI.Controls;

namespace DortaTor.Csa.App.Wpf.ManagePlugins.ViewModels
{
    /// <summary>
    ///  This viewmodel is used to track package provider events, and the status of its search for, and download
    ///  of updates.
    ///  NOTE: none of the public members of this class are ever used for two way binding.
    /// </summary>
    public class PluginUpdateNotificationViewModel : ViewModelBase
    {
        private readonly PackageProvider packageProvider;

        public PluginUpdateNotificationViewModel(PackageProvider packageProvider, ManagePluginsCommand managePluginsCommand)
        {
            packageProvider.AssertNotNull("packageProvider");
            managePluginsCommand.AssertNotNull("managePluginsCommand");

            this.packageProvider = packageProvider;
            // The provider's event now references this instance, so the provider keeps it alive
            // until Dispose unhooks the handler.
            this.packageProvider.PropertyChanged += PackageProviderOnPropertyChanged;

            // The first lambda reads AreUpdatesAvailable each time it runs, so it follows the
            // provider's current state.
            ShowAvailableUpdates = new Command(this,
                                               o => this.packageProvider.AreUpdatesAvailable,
                                               o => managePluginsCommand.Execute(PackageState.Updates));
        }

        public string Status
        {
            get
            {
                var disjunctiveMessage =
                    new StringBuilder(string.Empty);

                // Each active condition adds one line ending in this delimiter, and the trailing
                // one is trimmed on return.
                const string messageLineDelimiter = "\r\n";

                if (packageProvider.AreUpdatesAvailable)
                {
                    disjunctiveMessage.AppendFormat("ACE plugin updates are available.{0}", messageLineDelimiter);
                }

                if (packageProvider.IsDownloading)
                {
                    // A period is appended to the provider's text, so "Downloading 2 of 5" shows
                    // as "Downloading 2 of 5.".
                    disjunctiveMessage.AppendFormat("{0}.{1}", packageProvider.DownloadStatus, messageLineDelimiter);
                }

                if (packageProvider.IsRestartRequired)
                {
                    disjunctiveMessage.AppendFormat("ACE must be restarted to apply changes.{0}", messageLineDelimiter);
                }

                // If updates are available and a restart is required, the result is two lines with
                // no trailing break. If no condition is set, the result is an empty string.
                return disjunctiveMessage.ToString().TrimEnd(new[] {'\r', '\n'});
            }
        }

        public bool AreNotifications
        {
            get
            {
                // This is true exactly when Status has at least one line, because it tests the
                // same three flags.
                return packageProvider.IsDownloading ||
                       packageProvider.AreUpdatesAvailable ||
                       packageProvider.IsRestartRequired;
            }
        }

        public ICommand ShowAvailableUpdates { get; private set; }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                // This runs only when disposing; a finalizer-driven call leaves the provider's
                // event untouched.
                packageProvider.PropertyChanged -= PackageProviderOnPropertyChanged;
            }

            base.Dispose(disposing);
        }

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Delegate,System.Object[])", Justification = "We don't care about the DispatcherOperation reference returned by the Invoke, so ignore it (Later, following DRY, we can make an Extension method for Application.Current.Dispatcher.Invoke that takes this into account.  Join the fun!)")]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Delegate,System.Windows.Threading.DispatcherPriority,System.Object[])", Justification = "We don't care about the DispatcherOperation reference returned by the Invoke, so ignore it (Later, following DRY, we can make an Extension method for Application.Current.Dispatcher.Invoke that takes this into account.  Join the fun!)")]
        private void PackageProviderOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            var invocations = new List<System.Delegate>();

            // Null args or a null property name become an empty string, which matches no case, so
            // nothing is queued.
            switch (args != null ? args.PropertyName ?? string.Empty : string.Empty)
            {
                // Each of these flags can change both the notification flag and the status text.
                case "IsDownloading":
                case "AreUpdatesAvailable":
                case "IsRestartRequired":
                    invocations.Add(new System.Action(() => OnPropertyChanged(() => AreNotifications)));
                    invocations.Add(new System.Action(() => OnPropertyChanged(() => Status)));
                    break;
                // The download text only changes Status, so AreNotifications is not raised.
                case "DownloadStatus":
                    invocations.Add(new System.Action(() => OnPropertyChanged(() => Status)));
                    break;
            }

            // BeginInvoke queues each notification at Normal priority and returns without waiting.
            // AreNotifications is queued ahead of Status. This requires Application.Current to be
            // non-null.
            invocations.ForEach(d => Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, d));
        }
    }
}
