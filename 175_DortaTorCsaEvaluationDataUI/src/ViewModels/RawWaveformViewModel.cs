using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Analyzers.Settings;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.UI.Graphing;
using DortaTor.Csa.Evaluation.Data.UI.Graphing.ViewModels;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Settings;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    public class RawWaveformViewModel : AsyncDataSetViewModelBase<IWaveformAnalyzer>
    {
        /// <summary>
        /// Y units that plot samples as stored, without the display scale and offset; GetGraphData
        /// reads raw samples for these and reads analyzer output for any other unit.
        /// </summary>
        private static readonly string[] UnscaledYAxisUnits = new string[] {
            DataSetViewModelBase.CodeUnitOption,
            DataSetViewModelBase.HexUnitOption,
            DataSetViewModelBase.NoneUnitOption
        };

        private static readonly string[] UnscaledXAxisUnits = new string[] {
            DataSetViewModelBase.TimeUnitOption,
            DataSetViewModelBase.SampleUnitOption
        };

        private static readonly string ISamplesSuffix = "-I";
        private static readonly string QSamplesSuffix = "-Q";
        private static readonly int QSamplesColorIndexOffset = Csa.UI.Converters.SeriesToColorConverter.MaxIndexBrushes / 2;

        private string previousXAxisUnits;
        /// <summary>
        /// Holds the Y units from the last UpdateZoomDefaults call, so that a switch between scaled
        /// and unscaled units can be detected and the visible range converted.
        /// </summary>
        private string previousYAxisUnits;
        private ConfigurationSetting normalize;

        public RawWaveformViewModel(AnalysisViewModel parent, Csa.Events.EventMediator mediator, string analysisId, IAnalyzerUISettings settings) : base(parent, mediator, analysisId, settings)
        {
            // Display units come from the device's "displayunits" parameter; when it is missing,
            // the name of Units.None is used for both axes.
            Units? units = Parent?.Device?.Parameters?.FindParameter<Units>("displayunits", false)?.Data;
            YAxisDisplayUnits = (units?.ToString() ?? Units.None.ToString());
            XAxisDisplayUnits = (units?.ToString() ?? Units.None.ToString());
            ShowYUnitSelection = true;
            // Shown unless the setting parses as false; a missing or unparsable value ("", "yes")
            // leaves the selector visible.
            ShowXUnitSelection = !bool.TryParse(settings.Settings.Items.GetSetting("ShowXUnitSelector").Value, out bool showSelectorSetting) || showSelectorSetting;
            YAxisUnitOptions = new string[] { DataSetViewModelBase.CodeUnitOption, DataSetViewModelBase.HexUnitOption, YAxisDisplayUnits };
            string ySelectedAxisDefault = settings.Settings.Items.GetSetting("YAxisSelectedUnitFilter").Value;
            // A saved default is used only if it is one of the offered options; otherwise the
            // first option (codes) is selected.
            if (!string.IsNullOrEmpty(ySelectedAxisDefault) && YAxisUnitOptions.Contains(ySelectedAxisDefault))
            {
                SelectedYAxisUnits = ySelectedAxisDefault;
            }
            else
            {
                SelectedYAxisUnits = YAxisUnitOptions.First();
            }
            XAxisUnitOptions = new string[] { DataSetViewModelBase.TimeUnitOption, DataSetViewModelBase.SampleUnitOption, XAxisDisplayUnits };
            string xSelectedAxisDefault = settings.Settings.Items.GetSetting("XAxisSelectedUnitFilter").Value;
            if (!string.IsNullOrEmpty(xSelectedAxisDefault) && XAxisUnitOptions.Contains(xSelectedAxisDefault))
            {
                SelectedXAxisUnits = xSelectedAxisDefault;
            }
            else
            {
                SelectedXAxisUnits = XAxisUnitOptions.First();
            }
            // Zero ranges are placeholders that UpdateZoomDefaults replaces once data arrives.
            YDefaultRange = new DoubleRange(0, 0);
            XDefaultRange = new DoubleRange(0, 0);
            normalize = settings.Settings.Items.GetSetting("Normalize");
        }

        protected override void InitializeAxes()
        {
            base.InitializeAxes();
            ActiveXAxis.AxisTitle = DataSetViewModelBase.TimeUnitOption;
            ActiveYAxis.AxisTitle = $"Amplitude({DataSetViewModelBase.CodeUnitOption})";
        }

        protected override void UpdateZoomDefaults(ISampleData sampleData)
        {
            // For now, assume first data history item is the same for all sources
            IDataMetaInformation dataHistory = sampleData.DataHistory.First();

            // Any format other than Unsigned, including floating point, counts as signed here.
            bool isSigned = dataHistory.Format != BinaryNumberFormat.Unsigned;

            IEnumerable<double> xAxisData = GetXAxisData(sampleData);

            double yMax;
            double yMin;

            if (dataHistory.Format == BinaryNumberFormat.FloatingPoint)
            {
                yMax = 1.0;
                yMin = -1.0;
            }
            else
            {
                // Full scale from the bit resolution: 12 bits signed gives 1 << 11 = 2048, so the
                // range is -2048 to 2048; 12 bits unsigned gives 0 to 4096.
                yMax = 1 << (isSigned ? Resolution - 1 : Resolution);
                yMin = isSigned ? -yMax : 0;
            }

            double xMin;
            double xMax;

            if (sampleData != null)
            {
                xMin = xAxisData.FirstOrDefault();
                // For time in milliseconds the span comes from the sample count: 1000 samples at
                // 1,000,000 Hz give 1000 × 1e-6 × 1000 = 1 ms past xMin. Otherwise the last X
                // value is used.
                if ((sampleData.SampleFrequencyHz > 0) && string.Equals(SelectedXAxisUnits, "Time (ms)", StringComparison.CurrentCulture))
                {
                    xMax = xMin + (sampleData.Count * (1.0 / (double)sampleData.SampleFrequencyHz) * 1000);
                }
                else
                {
                    xMax = xAxisData.LastOrDefault();
                }
            }
            else
            {
                xMin = 0;
                xMax = 0;
            }

            // The X default range is rebuilt only when its maximum changes; a change in the
            // minimum alone keeps the old range.
            if (XDefaultRange.Max != xMax)
            {
                XDefaultRange = new DoubleRange(xMin, xMax);
            }

            double scale = dataHistory.DisplayScale;
            double offset = dataHistory.DisplayOffset;

            //If selected in ADC codes, no need to process linear scale
            if (!UnscaledYAxisUnits.Contains(SelectedYAxisUnits))
            {
                // Converts full scale to display units: with scale 0.001 and offset 0, 2048 codes
                // become 2.048.
                yMax = (yMax * scale) + offset;
                yMin = (yMin * scale) + offset;
            }

            if (YDefaultRange.Max != yMax || YDefaultRange.Min != yMin)
            {
                YDefaultRange = new DoubleRange(yMin, yMax);
            }

            // The range conversions below divide by the scale, so they run only for a positive
            // scale.
            if (scale > 0)
            {
                // With no numeric visible range yet, both axes start at their full default ranges.
                if (!(this.ActiveYAxis.VisibleRange is DoubleRange yRange))
                {
                    UpdateYAxisVisibleRange(YDefaultRange);
                    UpdateXAxisVisibleRange(XDefaultRange);
                }
                else
                {
                    // Scaled to unscaled: the current zoom is mapped back to codes by (v - offset)
                    // / scale, so the same part of the waveform stays in view. With scale 0.001
                    // and offset 0, a view of 0..1.0 becomes 0..1000.
                    if (!UnscaledYAxisUnits.Contains(previousYAxisUnits) && UnscaledYAxisUnits.Contains(SelectedYAxisUnits))
                    {
                        UpdateYAxisVisibleRange(new DoubleRange((yRange.Min - offset) * (1.0 / scale), (yRange.Max - offset) * (1.0 / scale)));
                    }
                    // Unscaled to scaled is the inverse mapping, v × scale + offset.
                    if (UnscaledYAxisUnits.Contains(previousYAxisUnits) && !UnscaledYAxisUnits.Contains(SelectedYAxisUnits))
                    {
                        UpdateYAxisVisibleRange(new DoubleRange(yRange.Min * scale + offset, yRange.Max * scale + offset));
                    }
                    // The X visible range is reset to the full data span on every call, so an X
                    // zoom is not kept.
                    UpdateXAxisVisibleRange(new DoubleRange(xMin, xMax));
                }
            }
            // Must run after the conversions above, which compare the old units with the new ones.
            previousYAxisUnits = SelectedYAxisUnits;
            previousXAxisUnits = SelectedXAxisUnits;
        }

        /// <summary>
        /// Returns the series for one source, reusing existing series objects by name and refilling
        /// them. If an exception is thrown, it is logged and whatever series were already added are
        /// returned.
        /// </summary>
        protected override IEnumerable<IXyDataSeries> GetGraphData(string sourcePath, DataSet dataSet)
        {
            List<IXyDataSeries> graphDataSeries = new List<IXyDataSeries>();

            try
            {
                ISampleData seriesOutput;

                if (UnscaledYAxisUnits.Contains(SelectedYAxisUnits))
                {
                    seriesOutput = dataSet.GetSeries<ISampleData>(sourcePath, "RawSamples");
                    ActiveYAxis.AxisTitle = $"Amplitude ({SelectedYAxisUnits})";
                }
                else
                {
                    seriesOutput = dataSet.GetSeries<IWaveformAnalyzer>(sourcePath, AnalysisId).GetAnalyzedData();
                    // The analyzer's Y label is used as the axis title only if it contains the
                    // selected unit name; otherwise the title reads "Amplitude (Unknown)".
                    ActiveYAxis.AxisTitle = seriesOutput?.YLabel.Contains(SelectedYAxisUnits, true) == true ? seriesOutput.YLabel : "Amplitude (Unknown)";
                }

                if (seriesOutput == null || !IsEnabled)
                {
                    TraceLogger.WriteLine("Waveform analysis GetGraphData exited early, data cannot be null! Analyzer may be disabled.");
                    return Enumerable.Empty<IXyDataSeries>();
                }

                // The series name key is the last dot-separated segment of the source path, so
                // "a.b.3" gives "3".
                string s_index = sourcePath.Split('.').LastOrDefault();

                IXyDataSeries<double, double> dataSeriesOutput = GetExistingGraphData(sourcePath, seriesOutput.IsComplex ? s_index + ISamplesSuffix : s_index) as IXyDataSeries<double, double>;

                if (dataSeriesOutput == null)
                {
                    dataSeriesOutput = GraphDataFactory.Create<double, double>(seriesOutput.SampleCount);
                    dataSeriesOutput.AcceptsUnsortedData = false;
                    //If complex, we will want the series name to include the -I suffix for the UI to properly pair with the -Q suffice
                    dataSeriesOutput.SeriesName = s_index;
                }
                else
                {
                    // An existing series is cleared and refilled in place, so the chart keeps the
                    // same series object.
                    dataSeriesOutput.Clear();
                }

                ActiveXAxis.AxisTitle = SelectedXAxisUnits;
                IEnumerable<double> xAxisData = GetXAxisData(seriesOutput);
                dataSeriesOutput.Append(xAxisData, seriesOutput.YData);
                graphDataSeries.Add(dataSeriesOutput);

                if (seriesOutput.IsComplex)
                {
                    // The first series is renamed only after it is filled, giving names such as
                    // "3-I" and "3-Q" that pair the two series.
                    dataSeriesOutput.SeriesName = s_index + ISamplesSuffix;
                    dataSeriesOutput = GetExistingGraphData(sourcePath, s_index + QSamplesSuffix) as IXyDataSeries<double, double>;
                    if (dataSeriesOutput == null)
                    {
                        dataSeriesOutput = GraphDataFactory.Create<double, double>(seriesOutput.SampleCount);
                        dataSeriesOutput.AcceptsUnsortedData = false;
                        dataSeriesOutput.SeriesName = s_index + QSamplesSuffix;
                    }
                    else
                    {
                        dataSeriesOutput.Clear();
                    }
                    var qSamples = ((IComplexSampleData)seriesOutput).QSamples;
                    dataSeriesOutput.Append(xAxisData, qSamples.YData);
                    graphDataSeries.Add(dataSeriesOutput);
                }
            }
            catch (Exception ex)
            {
                TraceLogger.WriteLine("Error getting waveform graph data: " + ex.Message);
            }

            return graphDataSeries;
        }

        protected override IRenderableSeriesViewModel CreateSeriesViewModel(string sourcePath, DataSet dataSet, IDataSeries graphData)
        {
            // Colour and zoom defaults always come from the raw samples, whatever Y unit is
            // selected.
            ISampleData samples = dataSet.GetSeries<ISampleData>(sourcePath, "RawSamples");
            samples.AssertNotNull(nameof(samples));
            UpdateZoomDefaults(samples);

            //Colorize either the I or the Q series
            Color seriesColor = graphData.SeriesName.EndsWithOrdinal(QSamplesSuffix) ? GetSeriesColor(samples.DataHistory.First().SourceId + QSamplesColorIndexOffset) : GetSeriesColor(samples.DataHistory.First().SourceId);

            ISampleAnalyzer seriesAnalyzer = dataSet.GetSeries<ISampleAnalyzer>(sourcePath, AnalysisId);
            // Uses a digital (stepped) line unless the analyzer's waveform settings turn it off;
            // if the analyzer or its settings are not found, the digital line is used.
            bool useDigitalLine = (seriesAnalyzer?.Settings as WaveformSettings)?.UseDigitalLine ?? true;

            // A series is hidden if its path is filtered in either the view's lookup or the data
            // set.
            bool isSeriesVisible = !IsSeriesInFilteredLookup(sourcePath, AnalysisId) && !dataSet.IsFiltered(sourcePath, AnalysisId);

            return new LineRenderableSeriesViewModel()
            {
                IsDigitalLine = useDigitalLine,
                DataSeries = graphData,
                StyleKey = "LineSeriesStyle",
                Stroke = seriesColor,
                IsVisible = isSeriesVisible,
                AntiAliasing = false,
                StrokeThickness = 1,
            };
        }

        protected override void InitializeYAxes()
        {
            // A single left-hand Y axis whose label provider receives the capture device's global
            // settings and this view model.
            var waveformYAxis = new WaveformNumericAxisViewModel(this)
            {
                AxisAlignment = AxisAlignment.Left,
                StyleKey = "WaveformNumericAxisStyle",
                LabelProvider = new WaveformCustomLabelProvider(Parent?.CaptureDevice?.GlobalCaptureSettings, this),
                MajorGridLinesBrush = new SolidColorBrush(Colors.LightGray),
                TickTextBrush = new SolidColorBrush(Colors.Black),
                Resolution = Resolution,
            };
            YAxes.Add(waveformYAxis);
        }

        protected override void UpdateAxisUnits()
        {
            if (ActiveData != null)
            {
                // Raises a raw-sample data update for every allowed source path, so the graph data
                // is rebuilt in the newly selected units.
                List<SeriesItemChangeEventArgs> events = GetAllowedSourcePaths(ActiveData).Select(path => new SeriesItemChangeEventArgs(path, "RawSamples", SeriesItemChangeKind.SeriesDataUpdate)).ToList();
                HandleSeriesItemsChanged(ActiveData, new MultiSeriesItemChangeEventArgs(events));
                UpdateViewModelsFromAsync(ActiveData);
            }
        }

        protected override void UpdateAxisOptions(DataSet data)
        {
            base.UpdateAxisOptions(data);

            IEnumerable<string> yOptions;
            // Without raw codes, only display units are offered, plus "none" unless the data is
            // normalized; with raw codes, codes, hex and display units are offered.
            if (!AllowRawCodes)
            {
                yOptions = NormalizeAxisData ? new string[] { 
                    YAxisDisplayUnits
                } : new string[] {
                    YAxisDisplayUnits,
                    NoneUnitOption
                };
            }
            else
            {
                yOptions = new string[] {
                    CodeUnitOption,
                    HexUnitOption,
                    YAxisDisplayUnits
                };
            }


            // The options are replaced only when their contents differ, so an equal list keeps the
            // existing collection instance.
            if (!YAxisUnitOptions.SequenceEqual(yOptions, StringComparer.Ordinal))
            {
                YAxisUnitOptions = yOptions;
            }
            //Ensure selected axis unit is valid
            if (!yOptions.Contains(SelectedYAxisUnits))
            {
                SelectedYAxisUnits = YAxisDisplayUnits;
            }


            // The X options are cut back to time and sample number, dropping the display-unit
            // option added in the constructor.
            IEnumerable<string> xOptions = new string[] {
                TimeUnitOption,
                SampleUnitOption
            };

            if (!XAxisUnitOptions.SequenceEqual(xOptions, StringComparer.Ordinal))
            {
                XAxisUnitOptions = xOptions;
            }
        }

        private IEnumerable<double> GetXAxisData(ISampleData sampleData)
        {
            int count = sampleData.XData.Count();
            // "Sample No." numbers the samples 0 to count - 1; any other X unit uses the stored X
            // data as is.
            if (SelectedXAxisUnits.EqualsOrdinal("Sample No."))
            {
                return Enumerable.Range(0, count).Select(n => (double)n);
            }
            else
            {
                return sampleData.XData;
            }
        }
    }
}
