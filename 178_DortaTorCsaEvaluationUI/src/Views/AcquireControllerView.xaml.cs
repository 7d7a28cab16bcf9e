/*
 * Code-behind for a popup menu that acquires or releases a controller. The OK handler picks the
 * acquire or release command on the view model by the state of the no-hardware checkbox, then
 * closes the popup that hosts the view. The checkbox handler relabels the OK button to match and
 * refreshes the list of available controllers when the box is cleared.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DortaTor.Csa.Evaluation.UI.Views
{
    public partial class AcquireControllerMenuView : UserControl
    {
        public AcquireControllerMenuView()
        {
            this.InitializeComponent();
        }

        public void AcquireMenuCancelClicked(object sender, EventArgs e)
        {
            // Assumes the view sits directly in a Border whose parent is the Popup; with any other
            // nesting one of these casts gives null and the next line throws.
            Border border = this.Parent as Border;
            Popup mainView = border.Parent as Popup;
            mainView.IsOpen = false;
        }

        private void AcquireMenuOkClicked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate (null) state is not equal to false
            // and falls to the release branch.
            if (this.NoHardwareCheckBox.IsChecked == false)
                (this.DataContext as ViewModels.ControllerAcquirerViewModel).AcquireControllerCommand.Execute(sender);
            else
                (this.DataContext as ViewModels.ControllerAcquirerViewModel).ReleaseControllerCommand.Execute(sender);

            Border border = this.Parent as Border;
            Popup mainView = border.Parent as Popup;
            mainView.IsOpen = false;
        }

        private void NoHardwareChecked(object sender, RoutedEventArgs e)
        {
            if (NoHardwareCheckBox.IsChecked == true)
                acquireMenuOkButton.Content = "Release";
            else
            {
                acquireMenuOkButton.Content = "Acquire";
                var viewModel = this.DataContext as ViewModels.ControllerAcquirerViewModel;
                if (viewModel != null)
                    viewModel.UpdateAvailableControllersList();
            }
        }
    }
}
