/*
 * Shows one sample series from the vector generator subsystem's active data as two charts: a
 * time-domain waveform and its FFT spectrum. The constructor builds both zoomable graphs and three
 * line series. Their data series are cleared and refilled on each preview instead of being
 * recreated. PreviewSeries looks the series up by path, fills the waveform chart with one real
 * trace or with in-phase and quadrature traces, then computes the spectrum and sets default zoom
 * ranges on each chart. The last path is kept so RedrawGraph can repeat the preview, and Dispose
 * releases both graphs.
 */
using System;
using System.Linq;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;


using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.UI.Graphing;
using DortaTor.Csa.Evaluation.Data.UI.ViewModels;
using DortaTor.Csa.Events;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.UI.Converters;
using DortaTor.Analysis.Fft;
using SciChart.Data.Model;

namespace DortaTor.Csa.VectorGenerator.UI.ViewModels
{
    /// <summary>
    /// Instances must not be used after Dispose, because both graph properties are set to null
    /// there and every later preview reads them.
    /// </summary>
    public class VectorGraphViewModel : IEventMediatorProvider, IDisposable
    {
        #region Fields
        private readonly VectorGeneratorSubSystem vectorGeneratorSubSystem;
        /// <summary>
        /// Path of the most recent preview, which RedrawGraph reuses; it stays null until
        /// PreviewSeries is first called.
        /// </summary>
        private string seriesPath;

        private readonly XyDataSeries<double, double> inPhaseDataSeries;
        private readonly XyDataSeries<double, double> quadratureDataSeries;
        private readonly XyDataSeries<double, double> fftDataSeries;

        private readonly LineRenderableSeriesViewModel inPhaseDataSeriesVM;
        private readonly LineRenderableSeriesViewModel quadratureDataSeriesVM;
        private readonly IRenderableSeriesViewModel fftDataSeriesVM;

        /// <summary>
        /// One converter is shared by all instances; it maps a series index to a brush whose color
        /// becomes the line stroke.
        /// </summary>
        private static readonly SeriesToColorConverter ColorConvertor = new SeriesToColorConverter();

        private bool isDisposed = false;

        #endregion
                
        #region Constructor


        /// <summary>
        /// Both arguments are checked for null before any state is set. The series view models are
        /// built once here and afterwards only get new data and flags, so the charts keep pointing
        /// at the same objects.
        /// </summary>
        public VectorGraphViewModel(VectorGeneratorSubSystem vectorGeneratorSubSystem, EventMediator mediator)
        {
            ExceptionHelpers.AssertParameterNotNull(vectorGeneratorSubSystem, nameof(vectorGeneratorSubSystem));
            ExceptionHelpers.AssertParameterNotNull(mediator, nameof(mediator));

            this.vectorGeneratorSubSystem = vectorGeneratorSubSystem;
            this.Mediator = mediator;

            this.WaveformGraph = new XyZoomableGraphViewModel();
            this.WaveformGraph.InternalInitializeAxis();

            this.FftGraph = new XyZoomableGraphViewModel();
            this.FftGraph.InternalInitializeAxis();

            this.WaveformGraph.SeriesItems = new System.Collections.ObjectModel.ObservableCollection<IRenderableSeriesViewModel>();
            this.FftGraph.SeriesItems = new System.Collections.ObjectModel.ObservableCollection<IRenderableSeriesViewModel>();

            // All three data series accept unsorted data; the FFT series in particular receives
            // its negative frequencies after the positive ones.
            this.inPhaseDataSeries = new XyDataSeries<double, double>
            {
                AcceptsUnsortedData = true
            };

            this.inPhaseDataSeriesVM = new LineRenderableSeriesViewModel
            {
                IsDigitalLine = false,
                StyleKey = "LineSeriesStyle",
                StrokeThickness = 1,
                AntiAliasing = false,
                Stroke = ((System.Windows.Media.SolidColorBrush)ColorConvertor.Convert(0, typeof(System.Windows.Media.SolidColorBrush), null, System.Globalization.CultureInfo.CurrentCulture)).Color,
                DataSeries = this.inPhaseDataSeries
            };

            this.quadratureDataSeries = new XyDataSeries<double, double>
            {
                AcceptsUnsortedData = true
            };

            // The quadrature trace takes the color at half the converter's brush count, so it
            // differs from the in-phase trace at index 0.
            this.quadratureDataSeriesVM = new LineRenderableSeriesViewModel
            {
                IsDigitalLine = false,
                StyleKey = "LineSeriesStyle",
                StrokeThickness = 1,
                AntiAliasing = false,
                Stroke = ((System.Windows.Media.SolidColorBrush)ColorConvertor.Convert((SeriesToColorConverter.MaxIndexBrushes / 2), typeof(System.Windows.Media.SolidColorBrush), null, System.Globalization.CultureInfo.CurrentCulture)).Color,
                DataSeries = this.quadratureDataSeries
            };

            this.fftDataSeries = new XyDataSeries<double, double>
            {
                AcceptsUnsortedData = true
            };

            // The spectrum reuses color index 0; it sits on its own chart, apart from the in-phase
            // trace.
            this.fftDataSeriesVM = new LineRenderableSeriesViewModel
            {
                IsDigitalLine = false,
                StyleKey = "LineSeriesStyle",
                StrokeThickness = 1,
                AntiAliasing = false,
                Stroke = ((System.Windows.Media.SolidColorBrush)ColorConvertor.Convert(0, typeof(System.Windows.Media.SolidColorBrush), null, System.Globalization.CultureInfo.CurrentCulture)).Color,
                DataSeries = this.fftDataSeries
            };

            // With auto zoom on, each preview ends by running the graph's default zoom command
            // with the ranges it has just set.
            this.WaveformGraph.AutoZoomEnabled = true;
            this.FftGraph.AutoZoomEnabled = true;
        }


        #endregion

        public EventMediator Mediator { get; private set; }

        public XyZoomableGraphViewModel WaveformGraph { get; private set; }

        public XyZoomableGraphViewModel FftGraph { get; private set; }

        /// <summary>
        /// The path must not be null, because it is split at once. The waveform section runs before
        /// the FFT section, and an early return inside either one skips the rest of the method.
        /// </summary>
        public void PreviewSeries(string seriesPath)
        {
            this.seriesPath = seriesPath;

            // The display name is the last segment after splitting on dots and backslashes, so
            // "Group\Vector.Tone" gives "Tone".
            string seriesName = this.seriesPath.Split(new char[] { '.', '\\' }).LastOrDefault();

            // Chart updates are held until the block ends; when no surface is attached yet, the
            // null-conditional yields null and the using statement does nothing.
            using (this.WaveformGraph.SciChartSurface?.SuspendUpdates())
            {
                this.WaveformGraph.SeriesItems.Clear();

                // While in preview mode, get series directly from subsystem
                var series = this.vectorGeneratorSubSystem.ActiveData.GetSeries<ISampleData>(this.seriesPath);

                // A missing or empty series leaves the waveform chart cleared and returns from the
                // whole method, so the FFT chart keeps its previous content and no zoom runs.
                if (series == null || series.Count == 0)
                {
                    return;
                }

                this.WaveformGraph.ChartTitle = seriesName + " Waveform";
                this.WaveformGraph.ActiveXAxis.AxisTitle = "Time (ms)";
                this.WaveformGraph.ActiveYAxis.AxisTitle = "Amplitude";

                this.WaveformGraph.ActiveXAxis.TextFormatting = "G";
                this.WaveformGraph.ActiveXAxis.LabelProvider = new SciChart.Charting.Visuals.Axes.LabelProviders.NumericLabelProvider();

                // Only the first history entry is consulted, and it must exist or First throws;
                // binary-format data switches both waveform traces to digital lines.
                var isDigitalData = series.DataHistory.First().Format == Evaluation.Data.Enumerations.BinaryNumberFormat.Binary;
                this.inPhaseDataSeriesVM.IsDigitalLine = isDigitalData;
                this.quadratureDataSeriesVM.IsDigitalLine = isDigitalData;

                if (series.IsComplex)
                {
                    // A series that reports complex data but does not implement the complex
                    // interface ends the preview with the waveform chart left empty.
                    if (!(series is IComplexSampleData complexSeries))
                    {
                        return;
                    }

                    this.inPhaseDataSeries.Clear();
                    this.inPhaseDataSeries.SeriesName = seriesName + " In-Phase";

                    this.inPhaseDataSeries.Append(complexSeries.ISamples.XData, complexSeries.ISamples.YData);

                    this.quadratureDataSeries.Clear();
                    this.quadratureDataSeries.SeriesName = seriesName + " Quadrature";

                    this.quadratureDataSeries.Append(complexSeries.QSamples.XData, complexSeries.QSamples.YData);

                    this.WaveformGraph.SeriesItems.Add(this.inPhaseDataSeriesVM);
                    this.WaveformGraph.SeriesItems.Add(this.quadratureDataSeriesVM);
                }
                else
                {
                    this.inPhaseDataSeries.Clear();
                    this.inPhaseDataSeries.SeriesName = seriesName;

                    this.inPhaseDataSeries.Append(series.XData, series.YData);

                    this.WaveformGraph.SeriesItems.Add(this.inPhaseDataSeriesVM);
                }

                // The success flags of these lookups are ignored, so the default ranges use
                // whatever the out parameters receive for absent keys.
                series.DataHistory.First().TryGetMetaInfo("DefaultXZoomStart", out double defaultXZoomStart);
                series.DataHistory.First().TryGetMetaInfo("DefaultXZoomEnd", out double defaultXZoomEnd);

                this.WaveformGraph.XDefaultRange = new DoubleRange(defaultXZoomStart, defaultXZoomEnd);

                series.DataHistory.First().TryGetMetaInfo("DefaultYZoomStart", out double defaultYZoomStart);
                series.DataHistory.First().TryGetMetaInfo("DefaultYZoomEnd", out double defaultYZoomEnd);

                this.WaveformGraph.YDefaultRange = new DoubleRange(defaultYZoomStart, defaultYZoomEnd);
            }

            if (this.WaveformGraph.AutoZoomEnabled)
            {
                this.WaveformGraph.ZoomDefaultCommand.Execute(null);
            }

            // The series is looked up again by the same path; only null is rejected here, since an
            // empty series already returned above.
            using (this.FftGraph.SciChartSurface?.SuspendUpdates())
            {
                this.FftGraph.SeriesItems.Clear();

                // While in preview mode, get series directly from subsystem
                var series = this.vectorGeneratorSubSystem.ActiveData.GetSeries<ISampleData>(this.seriesPath);

                if (series == null)
                {
                    return;
                }

                this.FftGraph.ChartTitle = seriesName + " FFT";
                this.FftGraph.ActiveXAxis.AxisTitle = "Frequency (MHz)";
                this.FftGraph.ActiveYAxis.AxisTitle = "Amplitude (db)";
                this.FftGraph.ActiveXAxis.LabelProvider = new DynamicFrequencyLabelProvider();

                this.fftDataSeries.Clear();
                this.fftDataSeries.SeriesName = seriesName + " FFT";

                // Samples are scaled by 1 / 2^(resolution − 1) before the transform; with a
                // resolution of 16 that is 1/32768, so a sample of 32768 becomes 1.0.
                var resolution = series.DataHistory.First().Resolution;
                var scale = 1d / Math.Pow(2, resolution - 1);

                if (series.IsComplex)
                {
                    if (!(series is IComplexSampleData complexSeries))
                    {
                        return;
                    }

                    // A complex series passes twice its count as the ToArray length argument; a
                    // negative product falls back to counting the enumerated complex samples.
                    var samples = 2 * complexSeries.Count;

                    samples = samples < 0 ? complexSeries.ComplexSamples.Count() : samples;

                    var fft = FourierTransforms.ComplexFFTW(complexSeries.ComplexSamples.Select(v => v * scale).ToArray(samples));

                    // Bin spacing in MHz is the sample rate divided by the transform length: 100
                    // MHz sampling with 1024 points gives about 0.0977 MHz per bin.
                    var deltaF = (double)complexSeries.SampleFrequencyHz / fft.Length / 1E6;
                    // The lower half of the bins holds non-negative frequencies; with 1024 points,
                    // bins 0 to 511 map to 0 up to 511 times the spacing.
                    var freq = Enumerable.Range(0, fft.Length / 2).Select(i => i * deltaF);

                    this.fftDataSeries.Append(freq, fft.Take(fft.Length / 2).Select(MathFunctions.DBSq));

                    // The upper half holds negative frequencies, so bins 512 to 1023 are paired
                    // with indices −512 to −1 and appended after the positive part.
                    var neg = Enumerable.Range(-fft.Length / 2, fft.Length / 2).Select(i => i * deltaF);

                    this.fftDataSeries.Append(neg, fft.Skip(fft.Length / 2).Select(MathFunctions.DBSq));

                    // The default X range covers only the positive half; the negative part stays
                    // in the series and is reached by zooming or panning.
                    this.FftGraph.XDefaultRange = new DoubleRange(0, freq.Max());

                    // The default Y range runs from the MathFunctions.DBSq value of the smallest
                    // bin up to zero.
                    this.FftGraph.YDefaultRange = new DoubleRange(MathFunctions.DBSq(fft.Min()), 0);
                }
                else
                {
                    // For real data the count is used directly, with the same fallback to counting
                    // YData when it is negative.
                    var samples = series.Count;

                    samples = samples < 0 ? series.YData.Count() : samples;

                    var fft = FourierTransforms.RealFFTW(series.YData.Select(v => v * scale).ToArray(samples));

                    // Only the first half of the real transform is plotted, with the same spacing
                    // rule as the complex case.
                    var deltaF = (double)series.SampleFrequencyHz / fft.Length / 1E+6;

                    var freq = Enumerable.Range(0, fft.Length / 2).Select(i => i * deltaF);

                    this.fftDataSeries.Append(freq, fft.Take(fft.Length / 2).Select(MathFunctions.DBSq));
                    this.FftGraph.XDefaultRange = new DoubleRange(0, freq.Max());

                    // Only positive bins set the lower bound, so a zero bin cannot set it; with no
                    // positive bin the range is 0 to 0, which the default zoom treats as unset.
                    this.FftGraph.YDefaultRange = new DoubleRange(MathFunctions.DBSq(fft.Where(x => x > 0).DefaultIfEmpty(1).Min()), 0);
                }

                // The spectrum series is added only after it is filled, so an early return above
                // leaves the FFT chart empty.
                this.FftGraph.SeriesItems.Add(this.fftDataSeriesVM);
            }

            if (this.FftGraph.AutoZoomEnabled)
            {
                this.FftGraph.ZoomDefaultCommand.Execute(null);
            }
        }

        /// <summary>
        /// Repeats the last preview, for example after the subsystem data has changed; before any
        /// preview the path is empty and nothing happens.
        /// </summary>
        public void RedrawGraph()
        {
            if (!string.IsNullOrEmpty(this.seriesPath))
            {
                this.PreviewSeries(this.seriesPath);
            }
        }

        #region IDisposable

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag turns repeated calls into no-ops. Only the graphs and the mediator reference
        /// are released; the series objects are not touched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    this.WaveformGraph.Dispose();
                    this.FftGraph.Dispose();

                    this.WaveformGraph = null;
                    this.FftGraph = null;

                    this.Mediator = null;
                }

                this.isDisposed = true;
            }
        }
        #endregion
    }
}
