/*
 * Builds the view model for one analysis chart inside a data set. The constructor collects the
 * series to draw, wraps the annotations, and sets Parent before it calls the two axis
 * initializers, because both read Parent. The axes copy the title and label provider from the
 * parent's active axes, and they are added only when the parent is an XyZoomableGraphViewModel.
 * The identifier and title come from the last dot-separated segment of the source path.
 */
using DortaTor.Csa.Evaluation.Data.UI.Graphing;
using DortaTor.Csa.Evaluation.Data.UI.Graphing.ViewModels;
using DortaTor.Csa.Evaluation.Data.UI.Interfaces;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    /// <summary>
    /// AnalysisItemViewModel
    /// </summary>
    public class AnalysisItemViewModel : XyZoomableGraphViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnalysisItemViewModel"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="sourcePath">The source path.</param>
        /// <param name="vm">The vm.</param>
        /// <param name="annotationVMs">The annotation v ms.</param>
        /// <param name="index">The index.</param>
        public AnalysisItemViewModel(DataSetViewModelBase parent, string sourcePath, IRenderableSeriesViewModel vm, IEnumerable<ICustomAnnotationViewModel> annotationVMs, int index)
            : base()
        {
            parent.AssertNotNull(nameof(parent));
            sourcePath.AssertNotNull(nameof(sourcePath));
            vm.AssertNotNull(nameof(vm));
            index.AssertNotNull(nameof(index));

            // The exporter takes its dialog services from the parent's own Parent, so that object
            // must be set before this item is built.
            ChartExporter = new ChartExporterViewModel(parent.Parent.FileDialogService, parent.Parent.MessageBoxService);

            Parent = parent;

            ObservableCollection<IRenderableSeriesViewModel> vms = new ObservableCollection<IRenderableSeriesViewModel>();
            // A logic-channel view model is expanded into its individual channels, so each channel
            // becomes a separate series; any other view model is added as a single series.
            if (vm is LogicChannelsViewModel viewModel)
            {
                // OfType keeps only entries that are IRenderableSeriesViewModel and skips the rest
                // of ChannelViewModel.
                viewModel.ChannelViewModel.OfType<IRenderableSeriesViewModel>().ForEach(l => vms.Add(l));
            }
            else
            {
                vms.Add(vm);
            }
            SeriesItems = vms;

            IEnumerable<IAnnotationViewModel> customAnnotations = annotationVMs;
            // A null annotation list becomes an empty collection, so AnnotationVMs is never null.
            AnnotationVMs = new ObservableCollection<IAnnotationViewModel>(customAnnotations ?? Enumerable.Empty<IAnnotationViewModel>());

            SourcePath = sourcePath;
            Index = index;
            // Both axis initializers check Parent for null, so any earlier call made before Parent
            // was assigned adds no axes.
            InitializeXAxes();
            InitializeYAxes();
            // The last dot-separated segment names the chart, so "Power.Filtered.Rms" gives "Rms"
            // and an AnalysisId of the parent's id followed by " Rms". A path with no dot is used
            // whole.
            string name = sourcePath.Split('.').LastOrDefault();
            AnalysisId = (name == null) ? $"{Parent.AnalysisId} {Index}" : $"{Parent.AnalysisId} {name}";
            ChartTitle = name;
        }

        /// <summary>
        /// Gets or sets the parent data set.
        /// </summary>
        /// <value>
        /// The parent data set.
        /// </value>
        public DataSetViewModelBase Parent { get; private set; }

        /// <summary>
        /// Gets or sets the analysis id.
        /// </summary>
        /// <value>
        /// The analysis id.
        /// </value>
        public string AnalysisId { get; private set; }

        /// <summary>
        /// Gets or sets the source path.
        /// </summary>
        /// <value>
        /// The source path.
        /// </value>
        public string SourcePath { get; private set; }

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        /// <value>
        /// The index.
        /// </value>
        public int Index { get; private set; }

        /// <summary>
        /// Initializes the axes.
        /// </summary>
        protected override void InitializeXAxes()
        {
            if (Parent != null)
            {
                Parent.RunIfType<XyZoomableGraphViewModel>(parent =>
                {
                    var primaryX = parent.ActiveXAxis;
                    // The factory builds a new provider from the type name of the parent's
                    // provider, so the two charts do not share one instance; if the parent has no
                    // provider, this axis gets none.
                    ILabelProvider labelProvider = (primaryX.LabelProvider == null) ? null : LabelProviderFactory.GetLabelProvider(primaryX.LabelProvider.GetType().Name);
                    ScrollbarNumericAxisViewModel axis = new ScrollbarNumericAxisViewModel
                    {
                        AxisTitle = primaryX.AxisTitle,
                        AxisAlignment = global::SciChart.Charting.Visuals.Axes.AxisAlignment.Bottom,
                        StyleKey = "XAxisStyle",
                        LabelProvider = labelProvider
                    };

                    // Nothing is added when Parent is not an XyZoomableGraphViewModel, because
                    // RunIfType only runs the action for that type.
                    XAxes.Add(axis);
                });
            }
        }

        /// <summary>
        /// Initializes the axes.
        /// </summary>
        protected override void InitializeYAxes()
        {
            if (Parent != null)
            {
                Parent.RunIfType<XyZoomableGraphViewModel>(parent => AddYAxis(parent));
            }
        }

        void AddYAxis(XyZoomableGraphViewModel parent)
        {
            var primaryY = parent.ActiveYAxis;
            ILabelProvider labelProvider = (primaryY.LabelProvider == null) ? null : LabelProviderFactory.GetLabelProvider(primaryY.LabelProvider.GetType().Name);
            // A waveform parent axis is matched by a WaveformNumericAxisViewModel tied to this
            // item that keeps the parent's Resolution; any other axis type becomes a plain numeric
            // axis.
            NumericAxisViewModel axis = (primaryY is WaveformNumericAxisViewModel axisVM) ? new WaveformNumericAxisViewModel(this) { Resolution = axisVM.Resolution } : new NumericAxisViewModel();
            axis.AxisTitle = primaryY.AxisTitle;
            axis.AxisAlignment = global::SciChart.Charting.Visuals.Axes.AxisAlignment.Left;
            axis.StyleKey = "YAxisStyle";
            axis.LabelProvider = labelProvider;
            // Grid lines and tick text use fixed colours rather than the parent axis's brushes.
            axis.MajorGridLinesBrush = new SolidColorBrush(Colors.LightGray);
            axis.TickTextBrush = new SolidColorBrush(Colors.Black);
            YAxes.Add(axis);
        }
    }
}
