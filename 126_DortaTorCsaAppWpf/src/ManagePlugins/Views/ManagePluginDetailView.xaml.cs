/*
 * Hosts the plugin detail pane, owns its ManagePluginsDetailViewModel and sets it as the
 * DataContext. The host sets SelectedPluginItemMode to switch between panes. Searches and list
 * selections are passed on to the view model, which refreshes the list and recomputes the buttons.
 * Dispose passes disposal on to the view model once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DortaTor.Csa.App.Wpf.ManagePlugins.Enumerations;
using DortaTor.Csa.App.Wpf.ManagePlugins.Models;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.App.Wpf.ManagePlugins.ViewModels;

namespace DortaTor.Csa.App.Wpf.ManagePlugins.Views
{
    /// <summary>
    /// Interaction logic for ManagePluginDetailView.xaml
    /// </summary>
    public partial class ManagePluginDetailView : UserControl, IDisposable
    {
        private bool disposed;
        /// <summary>
        /// Created with the control and owned by it; Dispose releases it.
        /// </summary>
        private readonly ManagePluginsDetailViewModel viewModel = new ManagePluginsDetailViewModel();

        #region lifecycle
        public ManagePluginDetailView()
        {
            InitializeComponent();
            this.DataContext = this.viewModel;
        }

        /// <summary>
        /// Setter to change the type of pane between Installed, Online or Updates
        /// </summary>
        public PluginItemMode SelectedPluginItemMode
        {
            set
            {
                this.viewModel.SelectedPluginItemMode = value;
                // SearchPrompt is read after the mode is set, so the label names the new pane; for
                // example, Updates gives "search updates".
                InitializeSearchBox(this.SearchText, this.viewModel.SearchPrompt);
            }
        }

        public void Dispose()
        {
            this.Dispose(false);
            GC.SuppressFinalize(this);
        }

        private static void InitializeSearchBox(SearchTextBox searchBox, string prompt)
        {
            searchBox.LabelText = prompt;
            searchBox.SearchMode = SearchMode.Instant;
        }

        #endregion

        #region EventHandling

        /// <summary>Called when [find click].</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            var insource = sender as SearchTextBox;
            if (insource != null)
            {
                var cursor = this.Cursor;
                try
                {
                    this.Cursor = Cursors.Wait;
                    // Refresh only queues the rebuild and returns, so this wait cursor covers just
                    // the request; the view model shows its own wait cursor while the list is
                    // rebuilt.
                    this.viewModel.Refresh(this.viewModel.SelectedPluginItemMode, insource.Text.Trim());
                }
                finally
                {
                    // Placed in finally so the label and instant search mode are reset even if
                    // starting the refresh throws.
                    InitializeSearchBox(insource, this.viewModel.SearchPrompt);
                    this.Cursor = cursor;
                }
            }
        }

        private void Plugins_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var sourceListView = sender as ListView;
            if (sourceListView != null)
            {
                // Null when nothing is selected or the value is not a PluginItemDetail;
                // SelectedItems below supplies every selected row for the commands.
                this.viewModel.SelectedPluginItem = (sourceListView.SelectedValue as PluginItemDetail);
                var selectedListItems = new PluginItemDetails();
                foreach (PluginItemDetail item in sourceListView.SelectedItems)
                {
                    // The Clone result of each selected row is collected, and the assignment below
                    // recomputes which buttons are enabled.
                    selectedListItems.Add(item.Clone() as PluginItemDetail);
                }
                this.viewModel.SelectedPluginItems = selectedListItems;
            }
        }
        #endregion
        #region Misc
        private void Dispose(bool disposing)
        {
            try
            {
                // The flag makes repeated Dispose calls release the view model only once; because
                // it is set in finally, a view-model Dispose that throws is not retried.
                if (!this.disposed)
                {
                    this.viewModel.Dispose();
                }
            }
            finally
            {
                this.disposed = true;
            }
        }

        #endregion
    }
}
