namespace DortaTor.Csa.UI.Views
{
    using System.Windows;
    using DortaTor.Csa.UI.ViewModels;

    /// <summary>
    /// Asks the user for a line of text; OK gives a true dialog result.
    /// </summary>
    public partial class PromptDialog
    {
        public PromptDialog(PromptViewModel viewModel)
        {
            viewModel.AssertNotNull(nameof(viewModel));
            this.InitializeComponent();
            this.DataContext = viewModel;
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
