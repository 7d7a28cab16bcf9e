/*
 * Builds and maintains a SciChart line graph that compares the stored data sets, as time-domain
 * waveforms or FFT spectra depending on the series type given at construction. For each raw sample
 * series in a data set, one or more line series are created and staged in a pending list. They are
 * then pushed onto the graph together, followed by a default zoom. The comparison manager's
 * DataChanged event drives clearing, adding, removing and full rebuilds. User deletions are handed
 * back to the manager rather than removing lines directly. Line colours come from an index that
 * rises with each created series and resets when the graph is cleared.
 */
namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    using Csa;
    using Csa.UI.Controls;
    using Evaluation.Data.Interfaces;
    using Evaluation.Data.Analysis.Interfaces;
    using Evaluation.Data.Analysis;
    using Evaluation.Data.Enumerations;
    using Evaluation.Data.UI.Graphing;
    using Numerics;
    using SciChart.Charting.Model.ChartData;
    using SciChart.Charting.Visuals.Axes.LabelProviders;
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Windows;
    using System.Linq;
    using Csa.UI.Converters;
    using SciChart.Charting.ChartModifiers;
    using System.Windows.Controls;
    using SciChart.Charting.Model.ChartSeries;
    using SciChart.Charting.Model.DataSeries;

    /// <summary>
    /// The view model for the comparison graph.
    /// </summary>
    public class ComparisonGraphViewModel : ViewModelBase
    {
        private readonly ComparisonManager comparisonManager;
        private readonly string seriesType;
        /// <summary>
        /// One converter instance, shared by all graphs, turns the running colour index into a
        /// brush.
        /// </summary>
        private static readonly SeriesToColorConverter ColorConvertor = new SeriesToColorConverter();
        /// <summary>
        /// Counts the series created since the last clear; CreateDataSeries uses it for the stroke
        /// and then increments it, so successive series get successive colours.
        /// </summary>
        private int colorIndex;
        /// <summary>
        /// Staging list filled by the AddSeriesTo methods. Only AddAsyncSeriesToGraph moves its
        /// items onto Graph.SeriesItems, so UpdateGraph on its own changes nothing visible.
        /// </summary>
        private Collection<IRenderableSeriesViewModel> asyncSeries;

        /// <summary>
        /// Initializes a new instance of the <see cref="ComparisonGraphViewModel"/> class.
        /// </summary>
        /// <param name="comparisonManager">
        /// The comparison manager.
        /// </param>
        /// <param name="seriesType">
        /// The series type.
        /// </param>
        public ComparisonGraphViewModel(ComparisonManager comparisonManager, string seriesType)
        {
            comparisonManager.AssertNotNull("comparisonManager");

            this.comparisonManager = comparisonManager;
            // The handler is removed in Dispose; until then the manager's event holds a reference
            // to this view model.
            this.comparisonManager.DataChanged += OnDataChanged;
            this.seriesType = seriesType;

            this.colorIndex = 0;

            this.Graph = new XyZoomableGraphViewModel
            {
                LegendVerticalAlignment = VerticalAlignment.Top,
                LegendHorizontalAlignment = HorizontalAlignment.Right,
                LegendOrientation = Orientation.Vertical,
                LegendPlacement = LegendPlacement.Outside
            };

            // Call this method to construct the graph axis.
            this.Graph.InternalInitializeAxis();

            // The series collection must exist before the initial fill below and before any event
            // adds to it.
            this.Graph.SeriesItems = new ObservableCollection<IRenderableSeriesViewModel>();
            this.Graph.AutoZoomEnabled = true;
            this.Graph.ChartTitle = this.seriesType;

            // Any series type that does not match FFT here gets the waveform (time) axes.
            if (this.seriesType.EqualsOrdinal("FFT"))
            {
                this.SetupFftAxes();
            }
            else
            {
                this.SetupWaveformAxes();
            }

            // The command can always execute; its parameter goes straight to DeleteSeries.
            this.DeleteSeriesCommand = new Command(this, obj => true, this.DeleteSeries);

            this.asyncSeries = new Collection<IRenderableSeriesViewModel>();

            // The initial fill skips the manager's GraphDataSet, compared by reference. Every
            // other history entry is staged and then shown in one step.
            this.comparisonManager.DataStore.History.Where(d => d != this.comparisonManager.GraphDataSet).ForEach(this.UpdateGraph);
            this.AddAsyncSeriesToGraph();
        }

        /// <summary>
        /// Gets the delete series command
        /// </summary>
        public Command DeleteSeriesCommand { get; }

        /// <summary>
        /// Gets the graph.
        /// </summary>
        public XyZoomableGraphViewModel Graph { get; private set; }

        /// <summary>
        /// Updates the graph with n items from the history
        /// </summary>
        /// <param name="count">
        /// The number of items to update from the history
        /// </param>
        public void UpdateGraph(int count)
        {
            // Takes the first count entries in History order: zero adds nothing, and a count above
            // the history length takes them all. Series are only staged, so the caller must follow
            // with AddAsyncSeriesToGraph.
            this.comparisonManager
                .DataStore
                .History
                .Take(count)
                .ForEach(this.UpdateGraph);
        }

        /// <summary>
        /// Update the graph.
        /// </summary>
        /// <param name="dataSet">
        /// The data set.
        /// </param>
        public void UpdateGraph(DataSet dataSet)
        {
            // Ignoring null lets history enumerations pass entries through without filtering them
            // first.
            if (dataSet == null)
            {
                return;
            }

            foreach (ISampleData sampleData in dataSet.GetAllSeries<ISampleData>("RawSamples"))
            {
                // For example, data set "Run1" with sample "Ch0" gives "Run1_Ch0". This is the key
                // for the Waveform target lookup and the legend name later matched on removal.
                string seriesName = dataSet.Name + "_" + sampleData.Name;

                // A waveform line is drawn only when the data set holds a Waveform target under
                // that combined name.
                if (this.seriesType.EqualsOrdinal("Waveform", true) && dataSet.GetSeries<IDataTarget<ISampleData>>(seriesName, "Waveform") != null)
                {
                    this.AddSeriesToWaveformGraph(sampleData, seriesName);
                }
                else if (this.seriesType.EqualsOrdinal("FFT", true))
                {
                    // The FFT analysers are looked up by the source path of the first history
                    // entry; First throws if DataHistory is empty.
                    string seriesKey = sampleData.DataHistory.First().SourcePath;
                    ISampleAnalyzer<IXyAnalysisData> fft = dataSet.GetSeries<ISampleAnalyzer<IXyAnalysisData>>(seriesKey, "FFT");
                    if (fft != null)
                    {
                        this.AddSeriesToFftGraph(fft, sampleData, seriesName);
                    }

                    // The averaged spectrum gets the "_AVG" suffix, e.g. "Run1_Ch0_AVG".
                    // OnDataChanged and DeleteSeries depend on that suffix to map the line back to
                    // the AveragingFFT type.
                    ISampleAnalyzer<IXyAnalysisData> averagingFft = dataSet.GetSeries<ISampleAnalyzer<IXyAnalysisData>>(seriesKey, "AveragingFFT");
                    if (averagingFft != null)
                    {
                        this.AddSeriesToFftGraph(averagingFft, sampleData, seriesName + "_AVG");
                    }
                }
            }
        }

        /// <summary>
        /// Clears the graph.
        /// </summary>
        public void ClearGraph()
        {
            while (this.Graph.SeriesItems.Any())
            {
                this.Graph.SeriesItems.RemoveAt(0);
            }    

            this.Graph.SeriesItems.Clear();
            // Resetting the index makes a rebuilt graph reuse the same colour sequence from its
            // first series.
            this.colorIndex = 0;
        }

        /// <summary>
        /// Add any series that are waiting to be added to the graph.
        /// </summary>
        public void AddAsyncSeriesToGraph()
        {
            // Staged series are appended in creation order. Emptying the list stops the next call
            // from adding them twice. The default zoom then runs even when nothing was staged.
            this.asyncSeries.ForEach(s => this.Graph.SeriesItems.Add(s));
            this.asyncSeries.Clear();

            this.Graph.ZoomDefaultCommand.Execute(this);
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        /// <param name="disposing">
        /// The disposing flag.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            this.comparisonManager.DataChanged -= this.OnDataChanged;
        }

        /// <summary>
        /// Adds an ISampleData series to the graph.
        /// </summary>
        /// <param name="sampleData">The ISampleData to be added to the graph.</param>
        /// <param name="name">The name of the series to add.</param>
        private void AddSeriesToWaveformGraph(ISampleData sampleData, string name)
        {
            // Real samples give one line. Complex samples give an In-Phase and a Quadrature line.
            // If IsComplex is true but the object is not IComplexSampleData, nothing is added.
            if (!sampleData.IsComplex)
            {
                XyDataSeries<double, double> dataSeries = this.CreateDataSeries(name, out LineRenderableSeriesViewModel renderableSeries);
                try
                {
                    dataSeries.Append(sampleData.XData, sampleData.YData);
                }
                catch (InvalidOperationException e)
                {
                    // A failed append is only logged; the series is still staged below, so its
                    // legend entry appears anyway.
                    Trace.WriteLine($"Unable to append waveform data series. Exception: {e}");
                }    

                this.asyncSeries.Add(renderableSeries);
            }
            else if (sampleData is IComplexSampleData complexSampleData)
            {
                XyDataSeries<double, double> iSeries = this.CreateDataSeries(string.Format("{0} In-Phase", name), out LineRenderableSeriesViewModel renderableISeries);
                XyDataSeries<double, double> qSeries = this.CreateDataSeries(string.Format("{0} Quadrature", name), out LineRenderableSeriesViewModel renderableQSeries);

                try
                {
                    iSeries.Append(complexSampleData.ISamples.XData, complexSampleData.ISamples.YData);
                    qSeries.Append(complexSampleData.QSamples.XData, complexSampleData.QSamples.YData);
                }
                catch (InvalidOperationException e)
                {
                    Trace.WriteLine($"Unable to append waveform data series. Exception: {e}");
                }
               
                this.asyncSeries.Add(renderableISeries);
                this.asyncSeries.Add(renderableQSeries);
            }
        }

        private void OnDataChanged(object sender, EventArgs e)
        {
            // Event args of any other type are ignored.
            if (e is ComparisonDataChangedEventArgs eventArgs)
            {
                var eventType = eventArgs.EventType;
                if (eventType == ComparisonEventType.Clear)
                {
                    this.ClearGraph();
                }
                else if (eventType == ComparisonEventType.Add)
                {
                    // An Add event stages the first Count history entries and shows them at once.
                    this.UpdateGraph(eventArgs.Count);
                    this.AddAsyncSeriesToGraph();
                }
                else if (eventType == ComparisonEventType.Remove && eventArgs.SeriesType.Contains(this.seriesType, true))
                {
                    // Remove is handled only when the event's type contains this graph's type, so
                    // an FFT graph also handles "AveragingFFT". For that type the "_AVG" suffix is
                    // added back to match the name built in UpdateGraph.
                    string seriesName = eventArgs.SeriesType.EqualsOrdinal("AveragingFFT") ? eventArgs.SeriesName + "_AVG" : eventArgs.SeriesName;
                    var data = this.Graph.SeriesItems.FirstOrDefault(s => s.DataSeries.SeriesName.EqualsOrdinal(seriesName));
                    // With no match, FirstOrDefault gives null, and Remove(null) removes nothing.
                    this.Graph.SeriesItems.Remove(data);
                }
                else if (eventType == ComparisonEventType.Refresh)
                {
                    this.OnRefresh();
                }
            }
        }

        private void OnRefresh()
        {
            this.ClearGraph();
            // A rebuild excludes the data set named "ComparisonDataSet" by name, whereas the
            // constructor excludes GraphDataSet by reference.
            this.comparisonManager.DataStore.History.Where(d => !d.Name.EqualsOrdinal("ComparisonDataSet")).ForEach(this.UpdateGraph);
            this.AddAsyncSeriesToGraph();
        }

        private void AddSeriesToFftGraph(ISampleAnalyzer<IXyAnalysisData> analysisData, ISampleData sampleData, string name)
        {
            // A colour is used up here even when the append below fails.
            XyDataSeries<double, double> dataSeries = this.CreateDataSeries(name, out LineRenderableSeriesViewModel renderableSeries);
            var fftData = analysisData.GetAnalyzedData();
            this.AppendSeries(dataSeries, fftData, sampleData, analysisData);

            this.asyncSeries.Add(renderableSeries);
        }

        private XyDataSeries<double, double> CreateDataSeries(string name, out LineRenderableSeriesViewModel dataSeriesVm)
        {
            // Unsorted data is allowed by default for waveforms; AppendSeries turns this off for
            // FFT lines, whose x values ascend.
            XyDataSeries<double, double> dataSeries = new XyDataSeries<double, double>
            {
                AcceptsUnsortedData = true
            };

            var renderableSeries = new LineRenderableSeriesViewModel
            {
                IsDigitalLine = false,
                StyleKey = "LineSeriesStyle",
                StrokeThickness = 1,
                AntiAliasing = false,
                Stroke = ((System.Windows.Media.SolidColorBrush)ColorConvertor.Convert(this.colorIndex, typeof(System.Windows.Media.SolidColorBrush), null, CultureInfo.CurrentCulture))?.Color,
                DataSeries = dataSeries
            };

            dataSeriesVm = renderableSeries;

            // The increment comes after the stroke is chosen, so the first series uses index 0.
            this.colorIndex++;
            dataSeries.Clear();
            dataSeries.SeriesName = name;

            return dataSeries;
        }

        private void DeleteSeries(object o)
        {
            // The parameter is expected to be legend series info; anything else, or null, ends the
            // method.
            var info = o as XySeriesInfo;
            var series = info?.RenderableSeries.DataSeries;

            if (series == null)
            {
                return;
            }

            // The line is matched on both its data series and its stroke colour.
            var lineSeries = this.Graph.SeriesItems.FirstOrDefault(s => s.DataSeries == series && s.Stroke == info.Stroke);

            if (lineSeries != null)
            {
                // This maps a legend line back to the manager's naming, e.g. "Run1_Ch0_AVG" on the
                // FFT graph becomes ("Run1_Ch0", "AveragingFFT").
                string type = this.seriesType.EqualsOrdinal("FFT") ? "FFT" : "Waveform";
                string seriesName = lineSeries.DataSeries.SeriesName;

                if (this.seriesType.EqualsOrdinal("FFT") && seriesName.EndsWithOrdinal("_AVG"))
                {
                    type = "AveragingFFT";
                    seriesName = seriesName.Substring(0, seriesName.Length - "_AVG".Length);
                }

                // The graph is not changed here; a line is taken off only when a Remove event
                // arrives through OnDataChanged.
                this.comparisonManager.DeleteSeries(seriesName, type);
            }
        }

        /// <summary>
        /// Fill the FFT data series with data from the given ISampleData and IXyAnalysisData.
        /// </summary>
        /// <param name="dataSeries">
        /// The data series to be filled with FFT data.
        /// </param>
        /// <param name="fftData">
        /// The FFT data.
        /// </param>
        /// <param name="sampleData">
        /// The ISampleData.
        /// </param>
        /// <param name="analysisData">
        /// The IXyAnalysisData.
        /// </param>
        private void AppendSeries(IXyDataSeries<double, double> dataSeries, IXyAnalysisData fftData, ISampleData sampleData, ISampleAnalyzer<IXyAnalysisData> analysisData)
        {
            try
            {
                var analysisResults = analysisData.GetAnalysisResults();
                // The sample rate comes from an analysis result whose id ends with the standard
                // SampleFreq id, or otherwise from the sample data itself.
                double sampleFreq = analysisResults.Any(r => r.UniqueId.EndsWithOrdinal(StandardResults.SampleFreq.UniqueId))
                    ? (double)analysisResults.FirstOrDefault(r => r.UniqueId.EndsWithOrdinal(StandardResults.SampleFreq.UniqueId)).Data
                    : (double)sampleData.SampleFrequencyHz;
                // Converts Hz to MHz and halves it, e.g. a 10e6 Hz sample rate gives 5 as the top
                // frequency.
                double maxFreq = (sampleFreq / 1e6) / 2.0;
                // Count / 2 is integer division, e.g. Count 1024 gives 512 bins and 5 / 512 ≈
                // 0.00977 MHz per bin.
                double hertzPerBin = maxFreq / (fftData.Count / 2);

                dataSeries.AcceptsUnsortedData = false;

                if (!sampleData.IsComplex)
                {
                    // Real input plots only the first half of the bins, from 0 up to just below
                    // the top frequency, with y values passed through DBSq.
                    dataSeries.Append(Enumerable.Range(0, fftData.Count / 2).Select(i => i * hertzPerBin),
                    fftData.YData.Take(fftData.Count / 2).Select(MathFunctions.DBSq));
                }
                else
                {
                    // Complex input plots every bin, with x centred on zero. For example, Count
                    // 1024 gives indices −512 to 511, i.e. −5 to just under +5 MHz.
                    dataSeries.Append(Enumerable.Range(-fftData.Count / 2, fftData.Count).Select(i => i * hertzPerBin),
                        fftData.YData.Select(MathFunctions.DBSq));
                }
            }
            catch (InvalidOperationException e)
            {
                // Errors are logged and the caller still stages the series, which keeps any points
                // that were appended.
                Trace.WriteLine($"Unable to append FFT data series. Exception: {e}");
            }
            catch (DivideByZeroException e)
            {
                Trace.WriteLine($"Error in FFT data set.  Exception: {e}");
            }
        }

        private void SetupFftAxes()
        {
            this.Graph.ActiveXAxis.AxisTitle = "Frequency (MHz)";
            this.Graph.ActiveYAxis.AxisTitle = "Amplitude (dB)";
            // The FFT x axis uses a frequency label provider in place of the default numeric one.
            this.Graph.ActiveXAxis.LabelProvider = new DynamicFrequencyLabelProvider();
        }

        private void SetupWaveformAxes()
        {
            this.Graph.ActiveXAxis.AxisTitle = "Time (ms)";
            this.Graph.ActiveYAxis.AxisTitle = "Amplitude";
            this.Graph.ActiveXAxis.TextFormatting = $"G";
            // Waveform x labels use general numeric formatting.
            this.Graph.ActiveXAxis.LabelProvider = new NumericLabelProvider();
        }
    }
}
