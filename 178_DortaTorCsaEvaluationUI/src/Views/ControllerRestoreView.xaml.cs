using System.Windows;
using DortaTor.Csa.Evaluation.UI.ViewModels;

namespace DortaTor.Csa.Evaluation.UI.Views
{
    /// <summary>
    /// Dialog of the controller restore: OK acquires the hardware picked for each subsystem.
    /// </summary>
    public partial class ControllerRestoreView : Window
    {
        public ControllerRestoreView(ControllerRestoreViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
