/*
 * Chart control for vector graphs that asks its VectorGraphViewModel to redraw whenever a
 * selection changes.
 */
using DortaTor.Csa.Evaluation.Data.UI.Graphing.Controls;
using DortaTor.Csa.VectorGenerator.UI.ViewModels;
using System.Windows.Controls;

namespace DortaTor.Csa.VectorGenerator.UI.Views
{
    /// <summary>
    /// VectorGraphView class
    /// </summary>
    public partial class VectorGraphView : BaseChartControl
    {
        /// <summary>
        /// Default Constructor for VectorGraphView class
        /// </summary>
        public VectorGraphView()
        {
            this.InitializeComponent();
        }

        private void GraphSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing happens if the DataContext is unset or is any other type.
            if (DataContext is VectorGraphViewModel viewModel)
            {
                viewModel.RedrawGraph();
            }
        }
    }
}
