/*
 * Holds display state for one chart annotation that belongs to a data set view model: series brush
 * and name, detail text, and pinned, filtered and detail-visibility flags. Only
 * ShowAnnotationDetails calls OnPropertyChanged; the other setters raise nothing.
 */
using DortaTor.Csa.Evaluation.Data.UI.Interfaces;
using SciChart.Charting.Model.ChartSeries;
using System.Windows.Media;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
	public class DefaultAnnotationViewModel : CustomAnnotationViewModel, ICustomAnnotationViewModel
	{
        private bool showAnnotationDetails;

        public DefaultAnnotationViewModel(DataSetViewModelBase parent) : base()
        {
            Parent = parent;

            IsPinned = false;
            ShowAnnotationDetails = false;
        }

        /// <summary>
        /// Leaves Parent null, since Parent has no setter and only the other constructor assigns
        /// it.
        /// </summary>
        internal DefaultAnnotationViewModel() : base()
        {
        }

        public DataSetViewModelBase Parent { get; }

        public SolidColorBrush SeriesBrush { get; set; }

        public string SeriesName { get; set; }

        public string DetailText { get; set; }

        public bool ShowAnnotationDetails
        {
            get
            {
                return showAnnotationDetails;
            }
            set
            {
                // Skipping equal values means repeated assignments send no redundant change
                // notifications.
                if (showAnnotationDetails != value)
                {
                    showAnnotationDetails = value;
                    OnPropertyChanged(nameof(ShowAnnotationDetails));
                }
            }
        }

        public bool IsPinned { get; set; }

        public bool IsFiltered { get; set; }

    }
}
