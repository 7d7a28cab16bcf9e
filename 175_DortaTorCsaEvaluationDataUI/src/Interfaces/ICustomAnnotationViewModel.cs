/*
 * Defines the view model for custom chart annotations. It adds to the annotation view model and
 * change notification an owning data set, detail text, series colour and name, and flags for
 * pinning, filtering and showing details.
 */
using System.Windows.Media;
using SciChart.Charting.Model.ChartSeries;
using System.ComponentModel;
using DortaTor.Csa.Evaluation.Data.UI.ViewModels;

namespace DortaTor.Csa.Evaluation.Data.UI.Interfaces
{
    public interface ICustomAnnotationViewModel : IAnnotationViewModel, INotifyPropertyChanged
    {
        DataSetViewModelBase Parent { get;  }
        string DetailText { get; set; }
        SolidColorBrush SeriesBrush { get; set; }
        string SeriesName { get; set; }
        bool IsPinned { get; set; }
        bool IsFiltered { get; set; }
        bool ShowAnnotationDetails { get; set; }
    }
}
