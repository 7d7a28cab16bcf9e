using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DortaTor.Csa.Evaluation.Data.UI.Interfaces;

namespace DortaTor.Csa.Evaluation.Data.UI.Graphing.Controls
{
    /// <summary>
    /// Base of the views that show charts: a double click on a chart's title label lets its title be edited.
    /// </summary>
    public class BaseChartControl : UserControl
    {
        protected void TitleLabelOnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2 && (sender as FrameworkElement)?.DataContext is IGraphObject graph)
            {
                graph.ChartTitleEditingEnabled = true;
                e.Handled = true;
            }
        }
    }
}
