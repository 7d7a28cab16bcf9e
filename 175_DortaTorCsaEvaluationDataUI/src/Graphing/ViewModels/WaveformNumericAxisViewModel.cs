using DortaTor.Csa.Evaluation.Data.UI.ViewModels;
using SciChart.Charting.Model.ChartSeries;
using System;

namespace DortaTor.Csa.Evaluation.Data.UI.Graphing.ViewModels
{
    /// <summary>
    /// The waveform numeric axis view model
    /// </summary>
    /// <seealso cref="NumericAxisViewModel" />
    public class WaveformNumericAxisViewModel : NumericAxisViewModel
    {
        #region Constructors

        public WaveformNumericAxisViewModel(GraphObjectViewModelBase parent)
        {
            Parent = parent;
        }

        #endregion Constructors

        #region Members

        public int Resolution
        {
            get
            {
                return resolution;
            }

            set
            {
                // SetValue raises change notification under the name Resolution, which bindings
                // track.
                SetValue(ref resolution, value, nameof(Resolution));
            }
        }

        public GraphObjectViewModelBase Parent { get; }

        private int resolution;
        #endregion Members

        #region Overrides

        /// <summary>
        ///     Gets the type of the view.
        /// </summary>
        /// <value>
        ///     The type of the view.
        /// </value>
        public override Type ViewType
        {
            get
            {
                // Makes SciChart create a WaveformNumericAxis, whose Resolution drives hex label
                // width.
                return typeof(WaveformNumericAxis);
            }
        }

        #endregion Overrides
    }
}
