/*
 * Describes a chart for binding: its rendering preferences, its drawing surface, an editable
 * title, and observable collections of series, x axes, y axes and annotation view models. Bound
 * views follow these collections as items are added or removed, and annotation visibility can be
 * forced.
 */
using System.Collections.ObjectModel;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Visuals;
using System.Windows;
using DortaTor.Csa.Evaluation.Data.UI.ViewModels;

namespace DortaTor.Csa.Evaluation.Data.UI.Interfaces
{
    public interface IGraphObject
    {
        IGraphPreferences GraphPreferences { get; }
        ISciChartSurface SciChartSurface { get; set; }
        string ChartTitle { get; set; }
        bool ChartTitleEditingEnabled { get; set; }

        ObservableCollection<IRenderableSeriesViewModel> SeriesItems { get; }
        ObservableCollection<IAxisViewModel> XAxes { get; }
        ObservableCollection<IAxisViewModel> YAxes { get; }
        ObservableCollection<IAnnotationViewModel> AnnotationVMs { get; }

        bool HasCustomAnnotations { get; }
        bool ForceAnnotationsVisible { get; set; }
    }
}
