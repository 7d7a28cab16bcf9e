using System;
using DortaTor.Csa.Logging;
using DortaTor.Csa.PackageManagement.Package;
using DortaTor.Csa.Preferences;

namespace DortaTor.Csa.PluginManagement.ViewModels
{
    /// <summary>
    /// Provides a view model for <see cref="PackageSource"/>.
    /// </summary>
    public class PackageSourceViewModel : ViewModelBase
    {
        private bool isReading;
        private readonly UserPreferencesConfiguration userPreferences;

        /// <summary>
        /// Initializes a new instance of the <see cref="PackageSourceViewModel"/> class.
        /// </summary>
        /// <param name="source">The <see cref="CsaPackageSource"/> this view model represents.</param>
        /// <param name="userPreferences">User preferences configuration.</param>
        public PackageSourceViewModel(CsaPackageSource source, UserPreferencesConfiguration userPreferences)
        {
            source.AssertNotNull("source");
            userPreferences.AssertNotNull("userPreferences");

            this.Source = source;
            this.userPreferences = userPreferences;
            // This subscription keeps the view model reachable from the source until Dispose
            // removes the handler.
            this.Source.ErrorMessageChanged += this.SourceOnErrorMessageChanged;
        }

        #region Properties

        /// <summary>
        /// Gets the source name.
        /// </summary>
        public string Name
        {
            get { return this.Source.Name; }
        }

        /// <summary>
        /// Gets the source URI.
        /// </summary>
        public string Uri
        {
            get { return this.Source.Source; }
        }

        /// <summary>
        /// Gets a value indicating whether or not the <see cref="CsaPackageSource"/> is enabled.
        /// </summary>
        public bool Enabled
        {
            get { return this.Source.IsEnabled; }
        }

        /// <summary>
        /// Gets a value indicating whether the source has an error message.
        /// </summary>
        public bool HasErrorMessage
        {
            // Both null and empty count as no error.
            get { return !String.IsNullOrEmpty(this.Source.ErrorMessage); }
        }

        /// <summary>
        /// Gets a value indicating whether the view model is reading the source.
        /// </summary>
        public bool IsReading
        {
            get => this.isReading;
            set
            {
                // Reading status feeds the derived flags, so the dependent properties are
                // re-raised only when the value actually changes.
                if (this.SetPropertyValue(ref this.isReading, value, nameof(this.IsReading)))
                {
                    this.OnPropertyChanged(nameof(this.IsReadSuccessful));
                    this.OnPropertyChanged(nameof(this.HasErrorMessage));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the source was successfully read.
        /// </summary>
        public bool IsReadSuccessful
        {
            get
            {
                // The aggregate "All" source never reports a successful read, whatever its reading
                // or error state. Note that this check is case-insensitive against "All".
                if (this.Name.EqualsOrdinal("All", ignoreCase: true))
                {
                    return false;
                }

                return !this.IsReading && !this.HasErrorMessage;
            }
        }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        public string ErrorMessage
        {
            get { return this.Source.ErrorMessage; }
        }

        /// <summary>
        /// Gets a value indicating whether the error is a Cloudsmith authentication error.
        /// Always returns false in external builds since Cloudsmith source does not exist.
        /// </summary>
        public bool IsCloudsmithAuthError
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the package source.
        /// </summary>
        internal CsaPackageSource Source { get; private set; }
        #endregion

        /// <summary>
        /// Disposes the object.
        /// </summary>
        /// <param name="disposing">Flag indicating whether or not to dispose the object.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing Source makes a second Dispose skip the unsubscribe. After that, Name,
                // Uri and the other pass-through properties would throw on the null source.
                if (this.Source != null)
                {
                    this.Source.ErrorMessageChanged -= this.SourceOnErrorMessageChanged;
                    this.Source = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The error text and the error flag both derive from the source, so both are refreshed
        /// together. IsReadSuccessful is not raised here, so it only updates the next time
        /// IsReading changes.
        /// </summary>
        private void SourceOnErrorMessageChanged(object sender, EventArgs<string> eventArgs)
        {
            this.OnPropertyChanged(nameof(this.ErrorMessage));
            this.OnPropertyChanged(nameof(this.HasErrorMessage));
        }

        /// <summary>
        /// Checks if the user has disabled the Cloudsmith authentication popup.
        /// Always returns false in external builds since Cloudsmith preferences do not exist.
        /// </summary>
        /// <returns>Always returns false.</returns>
        private bool IsCloudsmithAuthPopupDisabled()
        {
            return false;
        }

        /// <summary>
        /// Sets whether the Cloudsmith authentication popup should be disabled.
        /// No-op in external builds since Cloudsmith preferences do not exist.
        /// </summary>
        /// <param name="disabled">Whether to disable the popup.</param>
        private void SetCloudsmithAuthPopupDisabled(bool disabled)
        {
            // No-op in external builds - Cloudsmith preference setting not available
            TraceLogger.WriteLine("Cloudsmith preference setting not available in external builds");
        }





        /// <summary>
        /// Opens the settings window.
        /// </summary>
        private static void OpenSettings()
        {
            // Every failure is caught and logged, so opening settings never throws to the caller.
            try
            {
                // Get the main window and its data context
                var mainWindow = System.Windows.Application.Current?.MainWindow;
                if (mainWindow?.DataContext != null)
                {
                    var viewModel = mainWindow.DataContext;

                    // Get the CommandManager from the view model
                    var commandManagerProperty = viewModel.GetType().GetProperty("CommandManager");
                    if (commandManagerProperty != null)
                    {
                        var commandManager = commandManagerProperty.GetValue(viewModel);
                        if (commandManager != null)
                        {
                            // Get the EditSettingsCommand
                            var commandProperty = commandManager.GetType().GetProperty("Item", new[] { typeof(string) });
                            var command = commandProperty?.GetValue(commandManager, new object[] { "UI.EditSettingsCommand" });

                            if (command != null)
                            {
                                // Execute the command with no parameters (it will navigate to "General" by default)
                                var executeMethod = command.GetType().GetMethod("Execute");
                                // The argument array holds a single null element, which becomes
                                // Execute's one parameter. Passing null itself would instead be
                                // treated as an empty argument list.
                                executeMethod?.Invoke(command, new object[] { (object)null as object[] });

                                // Navigate to the "Plug-ins" settings page after a short delay
                                System.Threading.Tasks.Task.Delay(500).ContinueWith(_ =>
                                {
                                    System.Windows.Application.Current?.Dispatcher.Invoke(() =>
                                    {
                                        try
                                        {
                                            // The window's DataContext is read again when the
                                            // delay ends, because it may have changed in the
                                            // meantime.
                                            var mainWindowViewModel = mainWindow.DataContext;
                                            var navigatePageMethod = mainWindowViewModel.GetType().GetMethod("NavigatePage",
                                                new[] { typeof(string), typeof(string) });
                                            navigatePageMethod?.Invoke(mainWindowViewModel, new object[] { "Plug-ins", null });
                                        }
                                        catch (Exception ex)
                                        {
                                            TraceLogger.WriteLine($"Error navigating to Plug-ins page: {ex.Message}");
                                        }
                                    });
                                }, System.Threading.Tasks.TaskScheduler.Current);

                                // This is logged once the command has run and the navigation is
                                // scheduled, before the navigation itself has happened.
                                TraceLogger.WriteLine("Settings window opened successfully");
                            }
                            else
                            {
                                TraceLogger.WriteLine("EditSettingsCommand not found");
                            }
                        }
                        else
                        {
                            TraceLogger.WriteLine("CommandManager is null");
                        }
                    }
                    else
                    {
                        TraceLogger.WriteLine("CommandManager property not found");
                    }
                }
                else
                {
                    TraceLogger.WriteLine("Main window or DataContext is null");
                }
            }
            catch (Exception ex)
            {
                TraceLogger.WriteLine($"Error opening Settings: {ex.Message}");
            }

            // This line is written on every call, whether or not opening succeeded.
            TraceLogger.WriteLine("User requested to open Settings for Cloudsmith configuration");
        }
    }
}
