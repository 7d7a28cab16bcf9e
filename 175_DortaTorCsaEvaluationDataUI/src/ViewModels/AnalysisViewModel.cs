using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Events;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    /// <summary>
    /// The analysis work view's model for a data-analysis node: when the node's active data set changes (a capture, an
    /// import) it runs the enabled analyses that the node names on it, and gives each analysis's analyzer and results per
    /// captured source. The chart view models of the analyses take it as their parent.
    /// </summary>
    public class AnalysisViewModel : ViewModelBase
    {
        /// <summary>
        /// How long one analysis of a data set may run before its results are read.
        /// </summary>
        public const int AnalysisTimeoutMilliseconds = 60000;

        private object selectedView;

        public AnalysisViewModel(IAnalysisNode node, EventMediator mediator)
        {
            node.AssertNotNull(nameof(node));
            Node = node;
            Mediator = mediator;
            Analyses = new ObservableCollection<AnalysisResultsViewModel>();
            // A capture stores its data set on its own thread: the UI-safe mediator hands the change to the UI thread.
            if (mediator != null)
            {
                node.Store.ActiveDataChanged += mediator.CreateHandler<DataChangeEventArgs>(OnActiveDataChanged).CallBack;
            }
            else
            {
                node.Store.ActiveDataChanged += OnActiveDataChanged;
            }

            Update();
        }

        public IAnalysisNode Node { get; }

        public IAnalysis Analysis => Node;

        public EventMediator Mediator { get; }

        /// <summary>
        /// Gets the data set shown (the node's active data).
        /// </summary>
        public DataSet ActiveData => Node.Store.ActiveData;

        /// <summary>
        /// Gets the results of each analysis run on the active data, one entry an analysis and captured source.
        /// </summary>
        public ObservableCollection<AnalysisResultsViewModel> Analyses { get; }

        /// <summary>
        /// Gets or sets the chart or page of the view that is shown.
        /// </summary>
        public object SelectedView
        {
            get { return selectedView; }
            set { SetPropertyValue(ref selectedView, value); }
        }

        public EventMediator GetMediator() => Mediator;

        /// <summary>
        /// Gets the device whose data the node analyzes (the node's parent), whose parameters give display units.
        /// </summary>
        public IDevice Device => Node.Parent as IDevice;

        /// <summary>
        /// Gets the capture device of the node, whose capture settings format the waveform labels.
        /// </summary>
        public IDataCaptureDevice CaptureDevice => Node.CaptureDevices?.FirstOrDefault();

        /// <summary>
        /// Runs the node's enabled analyses on the active data set and gathers their results.
        /// </summary>
        public void Update()
        {
            Analyses.Clear();
            var dataSet = ActiveData;
            if (dataSet == null)
            {
                return;
            }

            foreach (var analysisId in Node.AnalyzerIds.Where(Node.CheckEnabled).ToList())
            {
                Node.Runner.StartAnalysis(Node, dataSet.Name, analysisId, false);
                Node.Runner.WaitOnAnalysis(Node, dataSet.Name, analysisId, AnalysisTimeoutMilliseconds);
                foreach (var sourcePath in dataSet.SeriesSources.Where(s => dataSet.GetSeries<ISampleAnalyzer>(s, analysisId) != null).ToList())
                {
                    Analyses.Add(new AnalysisResultsViewModel(analysisId, sourcePath, dataSet.GetSeries<ISampleAnalyzer>(sourcePath, analysisId), dataSet.GetResults(sourcePath, analysisId)));
                }
            }

            OnPropertyChanged(nameof(ActiveData));
        }

        /// <summary>
        /// Makes the chart of each enabled analysis of the node, by the kind of its analyzer; each chart follows
        /// <see cref="ActiveData"/>.
        /// </summary>
        public IList<DataSetViewModelBase> CreateCharts()
        {
            var charts = new List<DataSetViewModelBase>();
            foreach (var analysisId in Node.AnalyzerIds.Where(Node.CheckEnabled).ToList())
            {
                var analyzer = Node.GetAnalyzer(analysisId);
                var settings = analyzer.Settings as Analyzers.Interfaces.IAnalyzerUISettings;
                DataSetViewModelBase chart;
                switch (analyzer)
                {
                    case IInverseFFTAnalyzer _:
                        chart = new InverseFFTViewModel(this, Mediator, analysisId, settings);
                        break;
                    case IAveragingFFTAnalyzer _:
                        chart = new AveragingFFTViewModel(this, Mediator, analysisId, analyzer, settings);
                        break;
                    case IFFTAnalyzer _:
                        chart = new FFTViewModel(this, Mediator, analysisId, analyzer, settings);
                        break;
                    case IAccumulatingHistogramAnalyzer _:
                        chart = new AccumulatingHistogramViewModel(this, Mediator, analysisId, analyzer, settings);
                        break;
                    case IHistogramAnalyzer _:
                        chart = new HistogramViewModel(this, Mediator, analysisId, analyzer, settings);
                        break;
                    case Analyzers.DNLAnalyzer _:
                        chart = new DNLAnalysisViewModel(this, Mediator, analysisId, analyzer, settings);
                        break;
                    case Analyzers.INLAnalyzer _:
                        chart = new INLAnalysisViewModel(this, Mediator, analysisId, analyzer, settings);
                        break;
                    case IWaveformAnalyzer _:
                        chart = new RawWaveformViewModel(this, Mediator, analysisId, settings);
                        break;
                    default:
                        chart = new CustomAnalysisViewModel(this, Mediator, analysisId, settings);
                        break;
                }

                chart.Update(ActiveData);
                charts.Add(chart);
            }

            return charts;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Mediator != null)
                {
                    Node.Store.ActiveDataChanged -= Mediator.RemoveHandler<DataChangeEventArgs>(OnActiveDataChanged).CallBack;
                }
                else
                {
                    Node.Store.ActiveDataChanged -= OnActiveDataChanged;
                }
            }

            base.Dispose(disposing);
        }

        private void OnActiveDataChanged(object sender, DataChangeEventArgs e)
        {
            Update();
        }
    }

    /// <summary>
    /// One analysis of one captured source: its analyzer (with the analyzed data) and its result parameters.
    /// </summary>
    public class AnalysisResultsViewModel
    {
        public AnalysisResultsViewModel(string analysisId, string sourcePath, ISampleAnalyzer analyzer, IEnumerable<Devices.Parameters.IDeviceParameter> results)
        {
            AnalysisId = analysisId;
            SourcePath = sourcePath;
            Analyzer = analyzer;
            Results = (results ?? Enumerable.Empty<Devices.Parameters.IDeviceParameter>()).Select(p => new ResultParameterViewModel(p)).ToList();
        }

        public string AnalysisId { get; }

        public string SourcePath { get; }

        public ISampleAnalyzer Analyzer { get; }

        public IList<ResultParameterViewModel> Results { get; }
    }
}
