using System.Windows.Controls;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;

namespace DortaTor.Csa.Evaluation.UI.Device.Editors
{
    /// <summary>
    /// The run-time editor of a block whose custom editor is a device wizard: it shows the wizard
    /// (drawn by the wizard's data template).
    /// </summary>
    public class CustomWizardRuntimeEditor : ContentControl
    {
        public CustomWizardRuntimeEditor(WizardViewModel viewModel)
        {
            this.ViewModel = viewModel;
            this.Content = viewModel;
        }

        public WizardViewModel ViewModel { get; }
    }
}
