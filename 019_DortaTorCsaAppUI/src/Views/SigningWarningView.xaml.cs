using System;
using System.Windows;
using DortaTor.Csa.App.UI.ViewModels;

namespace DortaTor.Csa.App.UI.Views
{
    /// <summary>
    /// Shown at start-up while installer assemblies fail the signature check: Continue (once the risk is accepted)
    /// registers them anyway, Exit or closing the window ends the program.
    /// </summary>
    public partial class SigningWarningView : Window
    {
        private readonly SigningWarningViewModel viewModel;

        public SigningWarningView(SigningWarningViewModel viewModel)
        {
            InitializeComponent();
            DataContext = this.viewModel = viewModel;
            viewModel.Finished = Close;
        }

        private void OnClosed(object sender, EventArgs e)
        {
            viewModel.Finished = null;
            viewModel.Closed();
        }
    }
}
