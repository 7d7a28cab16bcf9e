/*
 * Code-behind for the plugin management window. It takes its title from the main window and binds
 * to the view model. It closes on the button click and copies the list's selected packages into
 * the view model.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DortaTor.Csa.App.Wpf.ManagePlugins.Commands;
using DortaTor.Csa.App.Wpf.ManagePlugins.ViewModels;
using DortaTor.Csa.Package;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.UI.Management;
using Application = System.Windows.Application;

namespace DortaTor.Csa.App.Wpf.ManagePlugins.Views
{
    /// <summary>
    /// Interaction logic for PluginManagementView.xaml
    /// </summary>
    public partial class PluginManagementView : Window
    {
        private readonly PluginManagementViewModel viewmodel;

        public PluginManagementView(PluginManagementViewModel viewmodel)
        {
            viewmodel.AssertNotNull("viewmodel");

            InitializeComponent();
            // The main window must already exist; for example, a main title "App" gives "App :
            // Manage Plugins".
            Title = Application.Current.MainWindow.Title + " : Manage Plugins";

            DataContext = this.viewmodel = viewmodel;
        }

        private void ButtonCloseOnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnPackageListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // OfType drops any selected item that is not a PluginPackage. A new list is assigned
            // on every change, and it is empty when nothing is selected.
            viewmodel.SelectedPackages =
                PackageList.SelectedItems.OfType<PluginPackage>().ToList();
        }
    }
}
