using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Events;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    /// <summary>
    /// The chart of an analysis whose analyzers are of type <typeparamref name="T"/>: it follows the analysis view's
    /// active data set, which the view's runner has analyzed, and redraws when that changes.
    /// </summary>
    public abstract class AsyncDataSetViewModelBase<T> : DataSetViewModelBase
    {
        protected AsyncDataSetViewModelBase(AnalysisViewModel parent, EventMediator mediator, string analysisId, IAnalyzerUISettings settings)
            : base(parent, mediator, analysisId, settings)
        {
            if (parent != null)
            {
                parent.PropertyChanged += OnParentPropertyChanged;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Parent != null)
            {
                Parent.PropertyChanged -= OnParentPropertyChanged;
            }

            base.Dispose(disposing);
        }

        private void OnParentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AnalysisViewModel.ActiveData))
            {
                Update(Parent.ActiveData);
            }
        }
    }
}
