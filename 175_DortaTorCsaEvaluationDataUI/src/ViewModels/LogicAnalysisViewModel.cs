/*
 * Turns raw sample series into logic-analyzer plots. For each source, GetGraphData supplies the
 * analog sample series, with separate -I and -Q series for complex data. CreateSeriesViewModel
 * then builds a LogicChannelsViewModel that splits each sample into per-bit channels and adds them
 * to the chart. The user picks a slice size from a fixed list and a start index. The
 * SliceStartIndex and SelectedSizeIndex setters run CorrectSlice to keep the slice inside the
 * sample count, then UpdateSlice to rebuild every channel set and move the x window. currentData
 * and seriesLogic, filled while series are created, feed the slice methods, and dataCleared keeps
 * them idle after InvalidateData.
 */
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.UI.Graphing;
using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Events;
using DortaTor.Csa.Logging;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.Validation;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    public class LogicAnalysisViewModel : AsyncDataSetViewModelBase<ILogicAnalyzer>
    {
        private static readonly string ISamplesSuffix = "-I";
        private static readonly string QSamplesSuffix = "-Q";
        private int selectedSizeIndex;
        private int sliceStartIndex;
        private DataSet currentData;
        /// <summary>
        /// Matches any character other than a digit, a dot or a minus sign, so "12a" is rejected
        /// while "3.5" and "-5" pass this check.
        /// </summary>
        private Regex regex = new Regex("[^0-9.-]");
        /// <summary>
        /// Keyed by source path; entries are added in CreateSeriesViewModel and pruned in
        /// GetGraphData when a source leaves the filtered set. The first key supplies the sample
        /// count used by the slice methods.
        /// </summary>
        private Dictionary<string, LogicChannelsViewModel> seriesLogic
            = new Dictionary<string, LogicChannelsViewModel>();
        private ObservableCollection<int> sliceSizeOptions
            = new ObservableCollection<int>();
        private DoubleRange defaultRange = new DoubleRange(0, 100);
        private string selectedStartIndexString = string.Empty;
        /// <summary>
        /// While true, SelectedStartIndexString returns null so the text box starts empty; the
        /// first accepted edit clears it.
        /// </summary>
        private bool startUp = true;
        private Command sliceSettingsCommand;
        private bool slicingEnabled;
        private bool legendVisibility = true;
        /// <summary>
        /// Starts true and is set true again by InvalidateData, so UpdateSlice does nothing until
        /// CreateSeriesViewModel has stored currentData and at least one channel set.
        /// </summary>
        private bool dataCleared = true;

        public LogicAnalysisViewModel(AnalysisViewModel parent,
            EventMediator mediator, string analysisId,
            IAnalyzerUISettings settings)
            : base(parent, mediator, analysisId, settings)
        {
            // Fills the options before any index into sliceSizeOptions is used, because the
            // setters and CreateSeriesViewModel read sliceSizeOptions[selectedSizeIndex].
            PopulateCaptureSize();
            sliceSettingsCommand = new Command(this, obj => true, obj => UpdateSlice());
            selectedSizeIndex = 0;
        }

        public ObservableCollection<LogicChannelViewModel> ChannelViewModel
        {
            get
            {
                // Builds a new collection on every read, flattening the bit channels of the
                // visible channel sets only, which is why the code raises a change notification
                // for it after any visibility or slice change.
                return new ObservableCollection<LogicChannelViewModel>(
                    seriesLogic.Values
                     .Where(n => n.IsVisible)
                     .SelectMany(n => n.ChannelViewModel.OfType<LogicChannelViewModel>()));
            }
        }

        /// <summary>
        /// Gets or sets the visible range of the x-axis;
        /// </summary>
        public DoubleRange VisibleRange
        {
            get { return defaultRange; }
            set
            {
                defaultRange = value;
                OnPropertyChanged(nameof(VisibleRange));
            }
        }

        public bool SlicingEnabled
        {
            get { return slicingEnabled; }
            set
            {
                slicingEnabled = value;
                OnPropertyChanged(nameof(SlicingEnabled));
            }
        }

        public bool LegendVisibility
        {
            get { return legendVisibility; }
            set
            {
                legendVisibility = value;
                OnPropertyChanged(nameof(LegendVisibility));
            }
        }

        public ObservableCollection<int> SliceSizeOptions
        {
            get { return sliceSizeOptions; }
            set
            {
                sliceSizeOptions = value;
                OnPropertyChanged(nameof(SliceSizeOptions));
            }
        }

        public int SliceStartIndex
        {
            get
            {
                return sliceStartIndex;
            }
            set
            {
                sliceStartIndex = value;
                // CorrectSlice may overwrite the value just stored, for example by clamping a
                // negative start to 0 or pulling the start back so the slice ends at the last
                // sample.
                CorrectSlice(sliceSizeOptions[selectedSizeIndex], sliceStartIndex);
                OnPropertyChanged(nameof(SliceStartIndex));
                UpdateSlice();
            }
        }

        public int SelectedSizeIndex
        {
            get
            {
                return selectedSizeIndex;
            }
            set
            {
                selectedSizeIndex = value;
                // The new size is checked against the current start, so growing the size can move
                // the start back or, when the data is shorter than the size, choose a different
                // size index.
                CorrectSlice(sliceSizeOptions[selectedSizeIndex], sliceStartIndex);
                OnPropertyChanged(nameof(SelectedSizeIndex));
                UpdateSlice();
            }
        }

        public string SelectedStartIndexString
        {
            get
            {
                // Once editing has started, the getter reports the corrected numeric start and
                // also overwrites the stored text with it.
                return startUp ? null
                    : selectedStartIndexString = Convert.ToString(sliceStartIndex);
            }
            set
            {
                // Text with other characters raises a validation error and leaves the slice
                // unchanged.
                if (regex.IsMatch(value.ToString()))
                {
                    Validation.AddError(() => selectedStartIndexString,
                        ValidationMessageCode.InvalidCharacters,
                        $" Invalid value must be integer value ");
                    return;
                }

                Validation.ClearErrors();
                startUp = false;
                // Text that passes the character check can still fail to parse, for example "3.5"
                // or "1-2"; the current start is then kept. A value such as "-5" parses and is
                // clamped to 0 by CorrectSlice.
                var parse = int.TryParse(value, out int start);
                SliceStartIndex = parse ? start : sliceStartIndex;
                selectedStartIndexString = value;
            }
        }

        protected override void InitializeAxes()
        {
            base.InitializeAxes();
            ActiveXAxis.AxisTitle = "Number of Samples";
        }

        protected override void InvalidateData()
        {
            // dataCleared is set before the properties below are reset so that their setters'
            // calls to UpdateSlice return at once.
            WaitForIdle();
            dataCleared = true;
            seriesLogic.Clear();
            InvalidateChartTitles();
            SlicingEnabled = false;
            // With seriesLogic already empty, CorrectSlice cannot find a series and records a
            // validation error. The ClearErrors call after these resets removes it.
            SelectedSizeIndex = 0;
            SliceStartIndex = 0;
            Validation.ClearErrors();
            OnPropertyChanged(nameof(ChannelViewModel));
        }

        protected override IEnumerable<IXyDataSeries> GetGraphData(
            string sourcePath, DataSet dataSet)
        {
            // Collects the stale keys first because entries cannot be removed from seriesLogic
            // while its keys are being enumerated.
            var unusedChannels = new List<string>();

            // stored all unused channels into unusedChannels list
            seriesLogic.Keys.ForEach(n =>
            {
                if (!dataSet.GetFilteredSeriesTypeSources(AnalysisId).Contains(n))
                    unusedChannels.Add(n);
            });

            // remove the unused channels
            unusedChannels.ForEach(n =>
            {
                seriesLogic.Remove(n);
            });
            var ret = new List<IXyDataSeries>();
            try
            {
                var samples = (ISampleData)dataSet.GetSeries<ISampleData>(sourcePath, "RawSamples");
                if (samples == null)
                {
                    TraceLogger.WriteLine("Logic analysis GetGraphData exited early, data cannot be null! Analyzer may be disabled.");
                    return Enumerable.Empty<IXyDataSeries>();
                }
                // The label is the last dot-separated part of the path, so "a.b.Ch1" becomes
                // "Ch1".
                var label = sourcePath.Split('.').LastOrDefault();
                // Complex data is stored under "label-I", so the lookup key must use that suffix
                // to find the series made on an earlier pass.
                var graphData = (GetExistingGraphData(sourcePath, samples.IsComplex ? label + ISamplesSuffix : label)) as IXyDataSeries<double, double>;

                if (graphData == null)
                {
                    graphData = GraphDataFactory.Create<double, double>(samples.SampleCount);
                    graphData.AcceptsUnsortedData = false;

                    graphData.SeriesName = label;
                }
                else
                {
                    // An existing series is reused and emptied so the chart keeps the same series
                    // object while its points are replaced.
                    graphData.Clear();
                }
                graphData.Append(samples.XData, samples.YData);
                ret.Add(graphData);

                // Check if the sample data is complex, send Q Samples as well
                if (samples.IsComplex)
                {
                    // A newly created series was named with the bare label; renaming it here keeps
                    // it findable by the -I lookup on the next pass.
                    graphData.SeriesName = label + ISamplesSuffix;

                    graphData = (GetExistingGraphData(sourcePath, label + QSamplesSuffix)) as IXyDataSeries<double, double>;

                    if (graphData == null)
                    {
                        graphData = GraphDataFactory.Create<double, double>(samples.SampleCount);
                        graphData.AcceptsUnsortedData = false;

                        graphData.SeriesName = label + QSamplesSuffix;
                    }
                    else
                    {
                        graphData.Clear();
                    }
                    var qsamples = ((IComplexSampleData)samples).QSamples;
                    graphData.Append(qsamples.XData, qsamples.YData);
                    ret.Add(graphData);

                }

                return ret;
            }
            catch (Exception e)
            {
                // Any failure is logged and yields no series rather than letting the exception
                // reach the chart update.
                TraceLogger.WriteLine("Error getting Logic Analysis graph data: " + e.Message);
                return Enumerable.Empty<IXyDataSeries>();
            }
        }

        protected override IRenderableSeriesViewModel CreateSeriesViewModel(string sourcePath,
            DataSet dataSet, IDataSeries graphData)
        {
            // The data set is kept for UpdateSlice and CorrectSlice, which reread the raw samples
            // when the slice changes.
            currentData = dataSet;
            dataCleared = false;
            var samples = dataSet.GetSeries<ISampleData>(sourcePath, "RawSamples");
            samples.AssertNotNull(nameof(samples));
            var stroke = GetSeriesColor(samples.DataHistory.First().SourceId);
            if (seriesLogic.Count != 0)
            {
                if (seriesLogic.Keys.Contains(sourcePath))
                {
                    // A source that already has a channel set is replaced, so each path has at
                    // most one entry and Add below cannot hit a duplicate key.
                    seriesLogic.Remove(sourcePath);
                }
            }
            var viewModel = new LogicChannelsViewModel(Resolution, stroke, sourcePath)
            {
                SliceSize = (sliceSizeOptions).ElementAt(selectedSizeIndex < 0 ? 0 : selectedSizeIndex)
            };
            viewModel.UpdateValues(samples);
            seriesLogic.Add(sourcePath, viewModel);
            // Each bit channel becomes its own series on the chart, next to the analog series
            // returned by GetGraphData.
            viewModel.ChannelViewModel.ForEach(v => SeriesItems.Add(v));

            XDefaultRange = new DoubleRange(SliceStartIndex, SliceStartIndex + 100);
            // Bit j is drawn at j*2 plus its 0 or 1 level, so the bits fill 0 to 2*Resolution; for
            // example 8 bits span 0 to 16.
            YDefaultRange = new DoubleRange(0, Resolution * 2);

            OnPropertyChanged(nameof(ChannelViewModel));
            SlicingEnabled = true;
            // Clears errors that CorrectSlice may have added while no data was available.
            Validation.ClearErrors();
            return viewModel;
        }

        protected override void HandleSeriesItemsChanged(object sender,
            SeriesItemChangeEventArgs e)
        {
            base.HandleSeriesItemsChanged(sender, e);

            // Determine whether we should show logic channel on the graph
            var obj = sender as DataSet;
            foreach (var source in seriesLogic.Keys)
            {
                seriesLogic[source].IsVisible = obj.GetFilteredSeriesTypeSources(AnalysisId).Contains(source) ? true : false;
            }

            OnPropertyChanged(nameof(ChannelViewModel));
        }

        protected override void InitializeYAxes()
        {
            // Fixed ticks one unit apart with a range capped at 0 to 32, which holds up to 16 bits
            // at two units per bit.
            var logicAixs = new NumericAxisViewModel
            {
                AxisAlignment = AxisAlignment.Left,
                LabelProvider = new LogicAnalysisLabelProvider(),
                StyleKey = "YAxisStyle",
                AxisTitle = "Logic Levels",
                GrowBy = new DoubleRange(2, 2),
                VisibleRangeLimit = new DoubleRange(0, 32),
                IsLabelCullingEnabled = false,
                MinorDelta = 0.2,
                AutoTicks = false,
                MajorDelta = 1,
                MajorGridLinesBrush = new SolidColorBrush(Colors.LightGray),
                TickTextBrush = new SolidColorBrush(Colors.Black)
            };
            YAxes.Add(logicAixs);
        }

        /// <summary>
        ///     update the chart when slice size or start index changed.
        /// </summary>
        private void UpdateSlice()
        {
            if(dataCleared)
            {
                return;
            }
            ISampleData samples;
            try
            {
                // Only the first source is read here, to get the sample count for the visible
                // window; failure, such as no stored data or no channel sets, becomes a validation
                // error.
                samples = currentData.GetSeries<ISampleData>(seriesLogic.Keys.First(), "RawSamples");
            }
            catch
            {
                Validation.AddError(() => currentData, ValidationMessageCode.ConversionError, "Results must be collected before confirmation");
                return;
            }

            // Every channel set gets the same start and size, then rebuilds its bit arrays from
            // its own raw samples.
            seriesLogic.ForEach(n =>
            {
                n.Value.StartIndex = sliceStartIndex;
                n.Value.SliceSize = (sliceSizeOptions).ElementAt(selectedSizeIndex);
                n.Value.UpdateValues(currentData.GetSeries<ISampleData>(n.Key, "RawSamples"));
            });

            OnPropertyChanged(nameof(ChannelViewModel));

            double sampleCount = samples.SampleCount;
            // The window is 100 samples wide and is pulled back when it would pass the end; for
            // example, 1000 samples with start 950 gives 900 to 1000.
            double start = sliceStartIndex + 100 > sampleCount ? sampleCount - 100 : sliceStartIndex;
            double endIndex = sliceStartIndex + 100 > sampleCount ? sampleCount : sliceStartIndex + 100;

            XDefaultRange = new DoubleRange(start, endIndex);
            UpdateXAxisVisibleRange(XDefaultRange);
            // Notifies the text property so the text box shows the start as corrected, not as
            // typed.
            OnPropertyChanged(nameof(SelectedStartIndexString));
        }

        /// <summary>
        ///     correct user input of slice size and start index.
        /// </summary>
        private void CorrectSlice(int sliceSize, int sliceStartIndex)
        {
            ISampleData samples;
            try
            {
                samples = currentData.GetSeries<ISampleData>(seriesLogic.Keys.First(), "RawSamples");
            }
            catch
            {
                Validation.AddError(() => currentData, ValidationMessageCode.ConversionError, "Results must be collected before confirmation");
                return;
            }

            this.sliceStartIndex = sliceStartIndex < 0 ? 0 : sliceStartIndex;
            // The comparison uses the value passed in, not the clamped field.
            if (sliceStartIndex + sliceSize > samples.SampleCount)
            {
                if (samples.SampleCount < sliceSize)
                {
                    // Because the options are in ascending order, the number of options below the
                    // sample count is the index of the smallest option at or above it. For
                    // example, 1000 samples gives index 1, which is 1024.
                    int count = 0;
                    foreach (var temp in SliceSizeOptions)
                    {
                        if (temp < samples.SampleCount)
                        {
                            count++;
                        }
                    }
                    this.sliceStartIndex = samples.SampleCount - sliceSizeOptions[count];
                    // Setting the property runs this method again with the new size and the start
                    // just computed; a negative start is clamped to 0 there, then the setter calls
                    // UpdateSlice.
                    SelectedSizeIndex = count;
                }
                else
                {
                    // Moves the start so the slice ends at the last sample, for example 5000
                    // samples with size 4096 gives start 904. Going through the setter re-runs the
                    // correction and UpdateSlice.
                    SliceStartIndex = (int)(samples.SampleCount - sliceSizeOptions[selectedSizeIndex]);
                }

            }
        }

        private void PopulateCaptureSize()
        {
            // The options must stay in ascending order, because CorrectSlice finds a fitting size
            // by counting the options smaller than the sample count.
            sliceSizeOptions.Add(512);
            sliceSizeOptions.Add(1024);
            sliceSizeOptions.Add(2048);
            sliceSizeOptions.Add(4096);
            sliceSizeOptions.Add(8192);
            sliceSizeOptions.Add(16384);
            sliceSizeOptions.Add(32768);
            sliceSizeOptions.Add(65536);
        }
    }
}
