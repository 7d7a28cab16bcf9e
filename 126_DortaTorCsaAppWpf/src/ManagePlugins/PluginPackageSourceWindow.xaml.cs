/*
 * Edits the list of plugin package sources, which the shared view model keeps as an active
 * collection and an available collection and which the window uses as its data context. Grid
 * events block edits and removals of any source whose name starts with "Production", ignoring
 * case. The Add, Remove and Set Current buttons change the collections and then call Commit on the
 * view model. Disposing the window disposes the view model once.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using DortaTor.Csa.App.Wpf.ManagePlugins.ViewModels;

namespace DortaTor.Csa.App.Wpf.ManagePlugins
{
    /// <summary>
    /// This Window allows modification of the source URL for the repository of
    /// downloadable plugins.
    /// </summary>
    public partial class PluginPackageSourceWindow : Window, IDisposable
    {
        /// <summary>
        /// Created with the window, bound as its DataContext and released in Dispose(bool).
        /// </summary>
        private readonly PluginPackageSourceWindowViewModel viewModel = new PluginPackageSourceWindowViewModel();
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginPackageSourceWindow"/> class.
        /// </summary>
        public PluginPackageSourceWindow()
        {
            InitializeComponent();

            DataContext = viewModel;
        }

        #region IDisposable members

        /// <summary>
        /// Public implementation of Dispose pattern callable by consumers.
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void AvailableSources_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when no row is selected, so the flag is true only while a row is
            // selected.
            viewModel.IsListItemSelected = AvailableSources.SelectedIndex > -1;
        }

        private void AvailableSources_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            var activeRow = e.Row.Item as PluginPackageSourceViewModel;
            // The comparison ignores case, so "PRODUCTION" and "Production-East" both block the
            // edit.
            if (activeRow.Name.ToLower(CultureInfo.CurrentCulture).StartsWith("Production", StringComparison.CurrentCultureIgnoreCase))
            {
                MessageBox.Show("Cannot change the production source.");
                // Cancelling keeps the grid from entering edit mode for this row.
                e.Cancel = true;
            }
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // The placeholder entry is meant to be renamed in the grid, and it is committed
            // straight away.
            viewModel.AvailableSources.Add(new PluginPackageSourceViewModel { Name = "PLACEHOLDER", Source = @"X:\PLACEHOLDER" });
            viewModel.Commit();
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            if (((PluginPackageSourceViewModel)AvailableSources.SelectedItem).Name.StartsWith("Production", StringComparison.CurrentCultureIgnoreCase))
            {
                MessageBox.Show("Cannot remove the production source.");
                return;
            }

            viewModel.AvailableSources.RemoveAt(AvailableSources.SelectedIndex);
            viewModel.Commit();
        }

        private void SetCurrent_Click(object sender, RoutedEventArgs e)
        {
            PluginPackageSourceViewModel moveToAvailable = null;
            // The selected entry is read before any RemoveAt call changes the collections.
            var newCurrent = viewModel.AvailableSources[AvailableSources.SelectedIndex];

            // For example, with available [A, B], active [C] and B selected, active becomes [B]
            // and available becomes [A, C].
            if (viewModel.ActiveSource.Count > 0)
            {
                moveToAvailable = viewModel.ActiveSource[0];
                viewModel.ActiveSource.RemoveAt(0);
            }

            viewModel.AvailableSources.RemoveAt(AvailableSources.SelectedIndex);
            viewModel.ActiveSource.Add(newCurrent);

            if (moveToAvailable != null)
            {
                viewModel.AvailableSources.Add(moveToAvailable);
            }

            viewModel.Commit();
        }

        // Close this window.
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The bulk of the clean-up code is implemented in Dispose(bool)
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        private void Dispose(bool disposing)
        {
            // The flag keeps repeated Dispose calls from disposing the view model more than once.
            if (!disposed)
            {
                viewModel.Dispose();
                disposed = true;
            }
        }

        #endregion
    }
}
