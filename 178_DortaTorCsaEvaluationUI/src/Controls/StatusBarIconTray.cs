using System.Windows.Controls;

namespace DortaTor.Csa.Evaluation.UI.Controls
{
    /// <summary>
    /// The tray of status-bar icons that the main window shows: the icons side by side, in their plainest form.
    /// </summary>
    public class StatusBarIconTray : ItemsControl
    {
        public StatusBarIconTray(StatusBarIconTrayViewModel viewModel)
        {
            viewModel.AssertNotNull(nameof(viewModel));
            this.ViewModel = viewModel;
            this.DataContext = viewModel;
            this.ItemsSource = viewModel.Icons;
            this.ItemsPanel = new ItemsPanelTemplate(new System.Windows.FrameworkElementFactory(typeof(StackPanel)) { });
            this.ItemsPanel.VisualTree.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
        }

        public StatusBarIconTrayViewModel ViewModel { get; }
    }
}
