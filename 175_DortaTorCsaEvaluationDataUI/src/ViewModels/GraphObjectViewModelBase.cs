/*
 * Abstract base view model for SciChart charts, holding the bindable state a chart view needs:
 * surface, exporter, series, annotations, x and y axes, title and title-editing flag, each raising
 * PropertyChanged only on a real change. The surface and exporter setters keep each other in step,
 * so whichever is assigned second still connects them. The constructor subscribes to settings
 * updates when the graph preferences are also an ISettingsProvider, and re-raises them as a
 * GraphPreferences property change. Dispose undoes that subscription, releases axis label
 * providers, clears and drops the collections, and disposes the shared series data factory.
 */
using DortaTor.Csa.Evaluation.Analyzers;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.UI.Graphing;
using DortaTor.Csa.Evaluation.Data.UI.Graphing.ViewModels;
using DortaTor.Csa.Evaluation.Data.UI.Interfaces;
using DortaTor.Csa.Settings;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DortaTor.Csa.Evaluation.UI;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    public abstract class GraphObjectViewModelBase : ViewModelBase, IGraphObject
    {
        private bool disposed = false;

        /// <summary>
        /// Series, annotation and axis collections below are cleared and set to null in Dispose, so
        /// callers reach them through null-conditional access.
        /// </summary>
        private ISciChartSurface sciChartSurface;
        private ChartExporterViewModel chartExporter;
        private ObservableCollection<IRenderableSeriesViewModel> seriesItems;
        private ObservableCollection<IAnnotationViewModel> annotationVMs;
        private ObservableCollection<IAxisViewModel> xAxes;
        private ObservableCollection<IAxisViewModel> yAxes;
        private string chartTitle;
        private bool chartTitleEditingEnabled;
        private bool forceAnnotationsVisible;

        /// <summary>
        /// Binds the default constructor to the shared preferences instance.
        /// </summary>
        protected GraphObjectViewModelBase()
            : this(GraphPreferencesConfiguration.Instance)
        {
        }

        /// <summary>
        /// Created once per instance and disposed in Dispose whether or not disposing is true.
        /// </summary>
        internal XySeriesDataFactory GraphDataFactory { get; } = new XySeriesDataFactory(false);

        /// <summary>
        /// Throws through AssertNotNull when preferences are null.
        /// </summary>
        protected GraphObjectViewModelBase(IGraphPreferences graphPreferences)
        {
            graphPreferences.AssertNotNull(nameof(graphPreferences));

            this.GraphPreferences = graphPreferences;
            // The subscription exists only when the preferences also implement ISettingsProvider;
            // Dispose removes it the same way, which keeps the instance from being held by the
            // settings object after disposal.
            this.GraphPreferences.RunIfType<ISettingsProvider>(p => p.Settings.SettingsUpdated += OnGraphPreferencesChanged);

            // Only the axis collections are created here; SeriesItems and AnnotationVMs stay null
            // until a subclass or caller assigns them.
            this.XAxes = new ObservableCollection<IAxisViewModel>();
            this.YAxes = new ObservableCollection<IAxisViewModel>();
        }

        /// <summary>
        /// Gets and sets the SciChartSurface associated with this view model
        /// </summary>
        public virtual ISciChartSurface SciChartSurface
        {
            get
            {
                return this.sciChartSurface;
            }
            set
            {
                if (this.sciChartSurface != value)
                {
                    this.sciChartSurface = value;
                    // The exporter needs the concrete SciChartSurface type; an ISciChartSurface of
                    // any other type reaches the exporter as null.
                    this.ChartExporter.RunIfNotNull(ce => ce.SciChartSurface = this.SciChartSurface as SciChartSurface);
                    this.OnPropertyChanged("SciChartSurface");
                }
            }
        }

        /// <summary>
        /// Gets the ChartExporterViewModel associated with this view model
        /// </summary>
        public ChartExporterViewModel ChartExporter
        {
            get
            {
                return this.chartExporter;
            }
            protected set
            {
                if (this.chartExporter != value)
                {
                    this.chartExporter = value;
                    // A newly assigned exporter is handed the current surface at once, so the
                    // exporter and surface can be set in either order.
                    this.chartExporter.RunIfNotNull(ce => ce.SciChartSurface = this.SciChartSurface as SciChartSurface);
                    this.OnPropertyChanged("ChartExporter");
                }
            }
        }

        /// <summary>
        /// Gets and sets a flag indicating whether annotations should be forced to be visible
        /// (For example, when printing we ignore the value of the ToggleButton which typically drives this property as it has no effect on printing, 
        /// so we must programmatically force the Annotations visible on the chart prior to printing)
        /// </summary>
        public virtual bool ForceAnnotationsVisible
        {
            get
            {
                return this.forceAnnotationsVisible;
            }
            set
            {
                if (this.forceAnnotationsVisible != value)
                {
                    this.forceAnnotationsVisible = value;

                    // Only custom annotations not marked IsFiltered are changed, so filtered
                    // annotations keep their own ShowAnnotationDetails value. A null annotation
                    // collection makes this a no-op, but the property change is still raised.
                    if (ForceAnnotationsVisible)
                    {
                        this.AnnotationVMs?.OfType<ICustomAnnotationViewModel>().Where(a => !a.IsFiltered).ForEach(a => a.ShowAnnotationDetails = true);
                    }
                    else
                    {
                        this.AnnotationVMs?.OfType<ICustomAnnotationViewModel>().Where(a => !a.IsFiltered).ForEach(a => a.ShowAnnotationDetails = false);
                    }

                    this.OnPropertyChanged("ForceAnnotationsVisible");
                }
            }
        }

        /// <summary>
        /// Gets a flag indicating whether custom metric annotations are being displayed on the chart
        /// </summary>
        public bool HasCustomAnnotations
        {
            get
            {
                // True for any annotation in the collection, not only custom ones; false when the
                // collection is null. No change notification is raised for this property when
                // annotations change.
                return this.AnnotationVMs?.Any() ?? false;
            }
        }

        /// <summary>
        /// Gets and sets the renderable series models
        /// </summary>
        public ObservableCollection<IRenderableSeriesViewModel> SeriesItems
        {
            get
            {
                return this.seriesItems;
            }
            set
            {
                if (this.seriesItems != value)
                {
                    this.seriesItems = value;
                    this.OnPropertyChanged("SeriesItems");
                }
            }
        }

        /// <summary>
        /// Gets the annotation models associated with this chart
        /// </summary>
        public ObservableCollection<IAnnotationViewModel> AnnotationVMs
        {
            get
            {
                return this.annotationVMs;
            }
            protected set
            {
                if (this.annotationVMs != value)
                {
                    this.annotationVMs = value;
                    this.OnPropertyChanged("AnnotationVMs");
                }
            }
        }

        /// <summary>
        /// Gets and sets the x axes for this chart
        /// </summary>
        public virtual ObservableCollection<IAxisViewModel> XAxes
        {
            get
            {
                return this.xAxes;
            }
            protected set
            {
                if (this.xAxes != value)
                {
                    this.xAxes = value;
                    this.OnPropertyChanged("XAxes");
                }
            }
        }

        /// <summary>
        /// Gets and sets the y axes for this chart
        /// </summary>
        public virtual ObservableCollection<IAxisViewModel> YAxes
        {
            get
            {
                return this.yAxes;
            }
            protected set
            {
                if (this.yAxes != value)
                {
                    this.yAxes = value;
                    this.OnPropertyChanged("YAxes");
                }
            }
        }

        /// <summary>
        /// Gets and sets the ChartTitle for this chart
        /// </summary>
        public virtual string ChartTitle
        {
            get { return this.chartTitle; }
            set
            {
                if (this.chartTitle != value)
                {
                    this.chartTitle = value;
                    this.OnPropertyChanged("ChartTitle");
                }
            }
        }

        /// <summary>
        /// Gets and sets whether chart title editing is enabled
        /// </summary>
        public bool ChartTitleEditingEnabled
        {
            get { return this.chartTitleEditingEnabled; }
            set
            {
                if (this.chartTitleEditingEnabled != value)
                {
                    this.chartTitleEditingEnabled = value;
                    this.OnPropertyChanged("ChartTitleEditingEnabled");
                }
            }
        }

        /// <summary>
        /// Gets the GraphPreferences for this instance
        /// </summary>
        public IGraphPreferences GraphPreferences { get; }

        protected override void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls no-ops after the first.
            if (this.disposed)
            {
                return;
            }
            if (disposing)
            {
                // Removes the handler added in the constructor, so settings updates stop reaching
                // this instance.
                this.GraphPreferences?.RunIfType<ISettingsProvider>(s => s.Settings.SettingsUpdated -= OnGraphPreferencesChanged);

                this.AnnotationVMs?.Clear();
                // Backing fields are nulled directly instead of through the setters, so no
                // PropertyChanged fires during teardown.
                this.annotationVMs = null;

                this.SeriesItems?.Clear();
                this.seriesItems = null;

                this.sciChartSurface = null;
                this.chartExporter = null;

                // Label providers are handed back to the factory before the axes are cleared,
                // because clearing would drop the only references to them.
                if (this.XAxes?.Any() ?? false)
                {
                    this.XAxes.ForEach(axis => LabelProviderFactory.ReleaseLabelProvider(axis.LabelProvider));
                }
                this.XAxes?.Clear();
                this.xAxes = null;

                if (this.YAxes?.Any() ?? false)
                {
                    this.YAxes.ForEach(axis => LabelProviderFactory.ReleaseLabelProvider(axis.LabelProvider));
                }
                this.YAxes?.Clear();
                this.yAxes = null;
            }

            // Disposed outside the disposing branch, so a finalizer-path call also releases it.
            GraphDataFactory.Dispose();

            this.disposed = true;

            // The base class runs its own cleanup last, after this class's state is torn down.
            base.Dispose(disposing);
        }

        #region Private Routines

        private void OnGraphPreferencesChanged(object sender, EventArgs e)
        {
            // Settings updates are surfaced as a GraphPreferences change so bindings re-read
            // values from the same preferences object.
            this.OnPropertyChanged("GraphPreferences");
        }

        #endregion
    }
}
