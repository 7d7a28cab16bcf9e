using System;
using System.Windows.Controls;
using DortaTor.Csa.Evaluation.UI.ViewModels;
using DortaTor.Csa.UI.Management;
using Telerik.Windows.Controls;

namespace DortaTor.Csa.Evaluation.UI.Views
{
    /// <summary>
    /// The work view of the evaluation system ("workview.system"): the diagram of its subsystems and their links,
    /// drawn from the view model's graph source, in its plainest form.
    /// </summary>
    public class EvalSystemView : UserControl, IWorkView, IDisposable
    {
        private readonly EvalSystemViewModel viewModel;

        public EvalSystemView(EvalSystemViewModel viewModel)
        {
            viewModel.AssertNotNull(nameof(viewModel));
            this.viewModel = viewModel;
            this.DataContext = viewModel;
            this.Content = new RadDiagram { GraphSource = viewModel.GraphSource };
        }

        public string Header => "System";

        public string ViewId => "workview.system";

        public void Open()
        {
        }

        public void Close()
        {
        }

        public void Dispose()
        {
            this.viewModel.Dispose();
        }
    }
}
