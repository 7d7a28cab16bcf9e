using DortaTor.Csa.Evaluation.Data.UI.Controls;
using SciChart.Charting.Model.ChartSeries;
using System;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    /// <summary>
    /// This class is used to keep view and view model for X Axis
    /// </summary>
    public class MeasureXAnnotationViewModel : CustomAnnotationViewModel
    {
        /// <summary>
        /// Returns the corresponding view for the X annotation view model
        /// </summary>
        public override Type ViewType
        {
            get { return typeof(MeasureXAnnotation); }
        }
    }
}
