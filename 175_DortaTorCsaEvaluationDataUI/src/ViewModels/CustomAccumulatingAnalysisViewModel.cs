using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Events;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    /// <summary>
    /// The chart of an analysis whose x/y data may build up over several captures (histogram, INL/DNL): the
    /// derived chart tells from its analyzer whether enough captures have accumulated.
    /// </summary>
    public abstract class CustomAccumulatingAnalysisViewModel : AsyncDataSetViewModelBase<ISampleAnalyzer<IXyAnalysisData>>
    {
        protected CustomAccumulatingAnalysisViewModel(AnalysisViewModel parent, EventMediator mediator, string analysisId, ISampleAnalyzer analyzer, IAnalyzerUISettings settings)
            : base(parent, mediator, analysisId, settings)
        {
            Analyzer = analyzer;
        }

        /// <summary>
        /// Gets the analyzer the chart was made for.
        /// </summary>
        public ISampleAnalyzer Analyzer { get; }
    }
}
