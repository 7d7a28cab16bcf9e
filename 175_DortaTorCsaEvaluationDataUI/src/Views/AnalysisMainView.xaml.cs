/*
 * Shows the analysis of an object node. Setting the node disposes the previous view model, builds
 * a new one when the node is an analysis node, and fills the chart list from it. Disposing runs
 * the same setter with null.
 */
using System;
using System.Windows.Controls;
using DortaTor.Csa.Evaluation.Chips.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.UI.ViewModels;
using DortaTor.Csa.Events;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI.Management;

namespace DortaTor.Csa.Evaluation.Data.UI.Views
{
    /// <summary>
    /// The analysis work view ("workview.analysis") that AnalysisViewFactory opens for a data-analysis node.
    /// </summary>
    public partial class AnalysisMainView : UserControl, IObjectNodeView, IDisposable
    {
        private readonly EventMediator mediator;
        private IObjectNode objectNode;

        public AnalysisMainView(EventMediator mediator)
        {
            this.mediator = mediator;
            InitializeComponent();
        }

        public IObjectNode ObjectNode
        {
            get { return objectNode; }
            set
            {
                // The old DataContext is disposed before the new one replaces it.
                objectNode = value;
                (DataContext as IDisposable)?.Dispose();
                // Any node that is not an IAnalysisNode, null included, leaves no view model and
                // no charts.
                var viewModel = value is IAnalysisNode node ? new AnalysisViewModel(node, mediator) : null;
                DataContext = viewModel;
                Charts.ItemsSource = viewModel?.CreateCharts();
            }
        }

        public void Dispose()
        {
            // Setting null disposes the current view model and clears the chart list.
            ObjectNode = null;
        }
    }
}
