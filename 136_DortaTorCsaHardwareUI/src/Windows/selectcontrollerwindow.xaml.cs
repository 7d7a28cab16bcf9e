/*
 * Modal dialog that lists controllers for the user to pick one, with the given default preselected
 * and an optional "remember" checkbox. OK, or a double-click on a choice, closes with DialogResult
 * true, and Cancel closes with false. A mouse-up on the list asks the selected controller to
 * identify itself. After the dialog closes, callers read SelectedController and Remember.
 */
using DortaTor.Csa.Extensions;
using DortaTor.Csa.Hardware.Interfaces;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DortaTor.Csa.Hardware.UI.Windows
{
    public partial class SelectControllerWindow : Window
    {
        public SelectControllerWindow(IEnumerable<IController> controllers, IController defaultController, bool enableRememberChoice)
        {
            this.InitializeComponent();

            // The title is built only when the main window has a non-empty title. For example,
            // "Analyzer " becomes "Analyzer :: Select Subsystem".
            if ((Application.Current.MainWindow != null) && !string.IsNullOrEmpty(Application.Current.MainWindow.Title))
            {
                this.Title = Application.Current.MainWindow.Title.Trim() + " :: Select Subsystem";
            }

            this.RememberCheckbox.Visibility = enableRememberChoice ? Visibility.Visible : Visibility.Collapsed;
            this.OkButton.IsEnabled = false;

            // This handler is attached before the default is selected, so selecting the default
            // can already enable OK; with a null default, OK stays disabled until the user picks
            // an item.
            this.ChoicesListView.SelectionChanged += (sender, e) =>
            {
                this.OkButton.IsEnabled = this.ChoicesListView.SelectedItem != null;
            };

            this.OkButton.Click += (sender, e) => { this.Close(true); };

            this.CandelButton.Click += (sender, e) => { this.Close(false); };

            this.ChoicesListView.ItemsSource = controllers;
            this.ChoicesListView.SelectedItem = defaultController;

            this.SetDefaultWindowPosition();
        }

        public IController SelectedController => this.ChoicesListView.SelectedItem as IController;

        public bool Remember
        {
            get
            {
                // A hidden checkbox never reports true, even if it was checked, and an
                // indeterminate state counts as false.
                return (this.RememberCheckbox.Visibility == Visibility.Visible) && this.RememberCheckbox.IsChecked.GetValueOrDefault();
            }
        }

        private void Close(bool dialogResult)
        {
            // Setting DialogResult requires the window to have been shown with ShowDialog.
            this.DialogResult = dialogResult;
            this.Close();
        }

        private void ChoiceDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.Close(true);
        }

        private void FlashLedOnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.ChoicesListView.SelectedItem is IController controller)
            {
                controller.Identify();
            }
        }
    }
}
