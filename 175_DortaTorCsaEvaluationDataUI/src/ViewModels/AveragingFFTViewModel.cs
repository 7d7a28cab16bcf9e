/*
 * Shows an averaging FFT graph only once its analyzer reports no captures left to accumulate, and
 * until then offers a countdown message. The analyzer starts as the one passed in and is replaced
 * from the data set each time a series is built.
 */
using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Events;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    public class AveragingFFTViewModel : FFTViewModel
    {
        private IAveragingFFTAnalyzer analyzer;


        #region Constructors

        public AveragingFFTViewModel(
            AnalysisViewModel parent,
            EventMediator mediator,
            string analysisId,
            ISampleAnalyzer analyzer,
            IAnalyzerUISettings settings)
            : base(parent, mediator, analysisId, analyzer, settings)
        {
            // The cast gives null when the analyzer is not an averaging one, which leaves an empty
            // message and a hidden graph.
            this.analyzer = analyzer as IAveragingFFTAnalyzer;
        }

        #endregion Constructors

        #region Properties

        public override string InfoMessage
        {
            get
            {
                if (analyzer == null)
                {
                    return string.Empty;
                }

                return string.Format($"Averaging graph will be displayed when {analyzer.RemainingAccumulatedCaptures} more captures are accumulated using the Run Continuously mode.");
            }
        }

        /// <summary>
        /// With 3 captures remaining the graph stays hidden and the message counts 3; it appears at
        /// 0.
        /// </summary>
        public override bool IsGraphVisible => analyzer != null && analyzer.RemainingAccumulatedCaptures == 0;

        #endregion Properties

        protected override IRenderableSeriesViewModel CreateSeriesViewModel(
            string sourcePath,
            DataSet dataSet,
            IDataSeries graphData)
        {
            // The analyzer is swapped before the change notifications so bound views read the new
            // count.
            this.analyzer = dataSet.GetSeries<IAveragingFFTAnalyzer>(sourcePath, AnalysisId);
            OnPropertyChanged(nameof(InfoMessage));
            OnPropertyChanged(nameof(IsGraphVisible));
            return base.CreateSeriesViewModel(sourcePath, dataSet, graphData);
        }

    }
}
