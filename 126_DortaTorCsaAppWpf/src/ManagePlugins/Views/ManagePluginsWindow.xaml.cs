using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using DortaTor.Csa.App.Wpf.ViewModels;

namespace DortaTor.Csa.App.Wpf.ManagePlugins.Views
{
    /// <summary>
    /// This Window allows downloading and installing of new plugins.
    /// </summary>
    public partial class ManagePluginsWindow : Window, IDisposable
    {
        /// <summary>
        /// Created with the window and disposed in Dispose(bool), so each window owns its own view
        /// model.
        /// </summary>
        private readonly ManagePluginsWindowViewModel viewModel = new ManagePluginsWindowViewModel();
        private bool isWindowLoaded;
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="ManagePluginsWindow" /> class.
        /// </summary>
        public ManagePluginsWindow()
        {
            this.InitializeComponent();

            this.DataContext = this.viewModel;

            PluginManager.PreparePluginCache();
        }

        #region IDisposable members

        /// <summary>
        /// Public implementation of Dispose pattern callable by consumers.
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded has not yet been flagged, so a SelectionChanged raised here is ignored and
            // the mode below is applied directly instead.
            this.Options.SelectedIndex = 0;
            this.Plugins.SelectedPluginItemMode = Enumerations.PluginItemMode.Installed;
            // Set last so option changes start driving the detail view only after the initial mode
            // is in place.
            this.isWindowLoaded = true;
        }

        // The repository may be out of date, so it is cleared here to force
        // an update when it is next needed.
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            PluginManager.Repository = null;

            if (PluginManager.PluginsAltered)
            {
                MessageBox.Show("You must restart the application to apply changes.");
            }
        }

        // Act on the user selecting a new option in the options list.
        // This may reload plugins list and appropriately enable and disable buttons.
        private void Options_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Ignores selection changes raised before Window_Loaded has finished its own setup.
            if (this.isWindowLoaded && sender is System.Windows.Controls.ListBox)
            {
                this.Plugins.SelectedPluginItemMode = this.viewModel.SelectedPluginItemMode;
            }
        }

        // Provide a means for modifying the URL from which an online plugin repository is loaded.
        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            // Captured before the dialog opens so a change of active source can be detected once
            // it closes.
            string activeRepository = PluginManager.ActivePluginRepositoryPath;
            using (PluginPackageSourceWindow psw = new PluginPackageSourceWindow())
            {
                psw.ShowDialog();
            }

            // If the user changed the URL, reload the plugin repository.
            if (!activeRepository.Equals(PluginManager.ActivePluginRepositoryPath))
            {
                PluginManager.PreparePluginCache();
                // Makes Window_Closing show the restart warning.
                PluginManager.PluginsAltered = true;
            }
        }

        // Provide for reloading of the plugin repository via the active URL.
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "RoutedEventArgs e is intentionally not specified.")]
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            // Only the online and update lists come from the repository; the installed list is
            // re-applied without clearing it.
            switch (this.viewModel.SelectedPluginItemMode)
            {
                case Enumerations.PluginItemMode.Online:
                case Enumerations.PluginItemMode.Updates:
                    PluginManager.Repository = null;
                    break;
            }

            // Runs after the repository is cleared, so the re-applied mode does not see the old
            // repository.
            this.Plugins.SelectedPluginItemMode = this.viewModel.SelectedPluginItemMode;
        }

        // Close this window.
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "RoutedEventArgs e is intentionally not specified.")]
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The bulk of the clean-up code is implemented in Dispose(bool)
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.viewModel.Dispose();
            }
        }

#endregion
    }
}
