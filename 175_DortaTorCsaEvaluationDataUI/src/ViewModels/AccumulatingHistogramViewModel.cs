/*
 * Shows a histogram only once the accumulating analyzer reports no remaining captures, and until
 * then an info message gives the count still needed. The analyzer starts as the constructor
 * argument cast to the accumulating interface. It is replaced each time a series is created.
 */
using DortaTor.Csa.Analysis;
using DortaTor.Csa.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Analyzers;
using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa;
using DortaTor.Csa.Events;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
	public class AccumulatingHistogramViewModel : HistogramViewModel
    {
        private IAccumulatingHistogramAnalyzer analyzer;
        public AccumulatingHistogramViewModel(AnalysisViewModel parent, EventMediator mediator, string analysisId, ISampleAnalyzer analyzer, IAnalyzerUISettings settings) : base(parent, mediator, analysisId, analyzer, settings)
        {
            this.analyzer = analyzer as IAccumulatingHistogramAnalyzer;
        }

        public override string InfoMessage
        {
            get { return $"Accumulating histogram will be displayed when {this.analyzer.RemainingAccumulatedCaptures} more captures are accumulated using the Run Continuously mode."; }
        }

        public override bool IsGraphVisible
        {
            // For example, with 3 remaining captures the graph stays hidden and the message asks
            // for 3 more; at 0 the graph shows.
            get { return this.analyzer.RemainingAccumulatedCaptures == 0; }
        }

        protected override IRenderableSeriesViewModel CreateSeriesViewModel(string sourcePath, DataSet dataSet, IDataSeries graphData)
        {
            // The notifications below come after this swap so the bound view re-reads the message
            // and visibility from the newly fetched analyzer.
            this.analyzer = dataSet.GetSeries<IAccumulatingHistogramAnalyzer>(sourcePath, this.AnalysisId);
            base.OnPropertyChanged("InfoMessage");
            base.OnPropertyChanged("IsGraphVisible");
            return base.CreateSeriesViewModel(sourcePath, dataSet, graphData);
        }
    }

}
