using SciChart.Charting.Model.ChartSeries;
using System;

namespace DortaTor.Csa.Evaluation.Data.UI.Graphing.ViewModels
{
    /// <summary>
    /// Viewmodel for the scrollbar numeric axis object
    /// </summary>
    /// <seealso cref="SciChart.Charting.Model.ChartSeries.NumericAxisViewModel" />
    public class ScrollbarNumericAxisViewModel : NumericAxisViewModel
    {
        /// <summary>
        /// Gets the type of the view.
        /// </summary>
        /// <value>
        /// The type of the view.
        /// </value>
        public override Type ViewType
        {
            get
            {
                // Makes SciChart create a ScrollbarNumericAxis for this view model.
                return typeof(ScrollbarNumericAxis);
            }
        }
    }
}
