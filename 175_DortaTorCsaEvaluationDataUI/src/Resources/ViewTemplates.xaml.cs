/*
 * Keeps the analysis view model's selected view in step with the docking control, so that
 * activating a pane makes that pane's dataset view model the selected one.
 */
using DortaTor.Csa.Evaluation.Data.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;

namespace DortaTor.Csa.Evaluation.Data.UI.Resources
{
    public partial class ViewTemplates : ResourceDictionary
    {
        private void ActivePaneChanged(object sender, ActivePangeChangedEventArgs e)
        {
            var radDocking = sender as RadDocking;
            var activePane = radDocking.ActivePane;
            if (activePane != null)
            {
                DataSetViewModelBase activeViewModel = activePane.DataContext as DataSetViewModelBase;
                // Only panes whose data context is a dataset view model with an analysis view
                // model as its parent are handled; any other pane leaves the selection unchanged.
                AnalysisViewModel vm = activeViewModel?.Parent != null ? activeViewModel.Parent as AnalysisViewModel : null;
                if (vm != null)
                {
                    vm.SelectedView = activeViewModel;
                }
            }
        }
    }
}
