using System.Windows.Controls;
using System.Windows.Data;
using DortaTor.Csa.App.UI.ViewModels;

namespace DortaTor.Csa.App.UI.Views
{
    /// <summary>
    /// The navigation toolbar of the main window, in its plainest form: the breadcrumb path ("Start\Board\Chip")
    /// of the view shown, which navigates to the path typed into it.
    /// </summary>
    public class NavigationToolbarView : UserControl
    {
        public NavigationToolbarView(NavigationToolbarViewModel viewModel)
        {
            viewModel.AssertNotNull(nameof(viewModel));
            this.DataContext = viewModel;
            var path = new TextBox();
            path.SetBinding(TextBox.TextProperty, new Binding(nameof(NavigationToolbarViewModel.BreadcrumbPath)) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
            path.SetBinding(IsEnabledProperty, new Binding(nameof(NavigationToolbarViewModel.EnableBreadcrumbs)));
            this.Content = path;
        }
    }
}
