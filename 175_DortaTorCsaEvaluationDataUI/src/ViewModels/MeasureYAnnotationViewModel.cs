using DortaTor.Csa.Evaluation.Data.UI.Controls;
using SciChart.Charting.Model.ChartSeries;
using System;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    /// <summary>
    /// This class is used to keep view and view model for Y Axis
    /// </summary>
    public class MeasureYAnnotationViewModel : CustomAnnotationViewModel
    {
        /// <summary>
        /// Returns the corresponding view for the Y annotation view model
        /// </summary>
        public override Type ViewType
        {
            get { return typeof(MeasureYAnnotation); }
        }
    }
}
