/*
 * Shows a dialog window for choosing the export language for a macro. The constructor hands the
 * macro to the view model and gives it cancel and export callbacks, so the view model can end the
 * dialog with false or true. Picking an entry in the list box copies its text into the view model.
 * Closing the window resets that value.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;
using DortaTor.Csa.Evaluation.UI.ViewModels;

namespace DortaTor.Csa.Evaluation.UI.Views
{
    /// <summary>
    ///     Interaction logic for LanguageExportView.xaml
    /// </summary>
    public partial class LanguageExportView : Window
    {
        private readonly LanguageExportViewModel viewModel;

        /// <summary>
        ///     Initialize the LanguageExportView instance.
        /// </summary>
        public LanguageExportView(LanguageExportViewModel viewModel, IMacro macro)
        {
            InitializeComponent();
            this.DataContext = this.viewModel = viewModel;
            Owner = Application.Current.MainWindow;
            // The XAML title gets the main window's title in front of it. For example, "Export"
            // under a main window titled "Main" becomes "Main : Export".
            Title = Application.Current.MainWindow.Title + " : " + Title;

            this.viewModel.Macro = macro;
            // These lambdas let the view model close the window without holding a reference to it.
            this.viewModel.CancelAction = () => ResolveDialog(false);
            this.viewModel.ExportAction = () => ResolveDialog(true);
        }
        /// <summary>
        /// Event handler for Selection Change of Export Language Option
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnLanguageChange(object sender, SelectionChangedEventArgs args)
        {
            if (sender is ListBox listBox)
            {
                this.viewModel.SelectedLanguage = listBox.SelectedItem.ToString();
            }
        }
        private void OnViewClosing(object sender, CancelEventArgs e)
        {
            // Runs on every close, including after Export, so anything that reads SelectedLanguage
            // must do so before the window finishes closing.
            this.viewModel.SelectedLanguage = string.Empty;
        }
        private void ResolveDialog(bool result) => ResolveDialog(() => { }, result);
        /// <summary>
        /// If the handler or setting DialogResult throws, DialogResult is set to null instead.
        /// Close is still called in both cases.
        /// </summary>
        private void ResolveDialog(Action handler, bool result)
        {
            try
            {
                handler();
                DialogResult = result;
            }
            catch
            {
                DialogResult = default(bool?);
            }
            Close();
        }
    }
}
