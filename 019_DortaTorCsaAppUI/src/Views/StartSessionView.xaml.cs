using System.Windows.Controls;
using DortaTor.Csa.App.UI.ViewModels;

namespace DortaTor.Csa.App.UI.Views
{
    /// <summary>
    /// The start page's session part: new and open buttons and the recent sessions, each opened by its path or
    /// removed from the list. The start views read its view model from the DataContext.
    /// </summary>
    public partial class StartSessionView : UserControl
    {
        public StartSessionView(StartSessionViewModel viewModel)
        {
            viewModel.AssertNotNull(nameof(viewModel));
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
