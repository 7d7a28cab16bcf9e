using SciChart.Charting.Model;
using SciChart.Charting.Numerics.TickProviders;
using SciChart.Charting.Visuals.Axes;
using SciChart.Core.Extensions;
using SciChart.Data.Model;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Data.UI.Graphing
{
    /// <summary>
    /// A tick provider that makes the first and last MAJOR ticks line up with the DataRange extents.
    /// </summary>
    /// <remarks>
    ///The SciChart NumericAxisAlignEdgeTickProvider fails to align the edgw with the first and last data range extents
    ///(i.e. it does not consume the table size), thereby causing some data to not be visible
    /// on the left and right edeges of the chart. This implementation aligns the Y-grid to the max and min
    /// of the axis' full range, and sets the major delta to equal the full range/(grid_line_count)
    /// major delta remains tick delta in its equation.
    /// This looks more like a pixel-perfect line chart drawn with a big PointCloud series.
    ///
    /// Provides support for when the data range overlaps the axis' full range (does not align grid lines Y-grid lines).
    /// For example, if the full range of an eye Y-axis is 0.3 to 0.3, but the data's max/min is only -0.1 to 0.1,
    /// the Y-grid lines remain aligned to the full range. Hence, the values on the Y-axis don't change when zooming in/out
    /// when it would otherwise change. Accomplishes this by checking whether the visible range is 'in-between' the data set's
    /// min and max and aligns the grid lines if true, otherwise, the grid aligns to the data range's max/min as called via
    /// the default behavior.
    ///
    /// Based on some trial and error with alignment and resizing the charts, charts that have just one gridline
    /// (such as eye x-axis) don't resize nicely using the gridline-count method. Hence, when grid lines count is -1,
    /// it will calculate a line delta using the default SciChart behavior.
    ///Later versions of this logic should account for different widths and heights. This version assumes
    ///the graph area is roughly a square.This version does work well for Bode plots, Spectrum and Eye diagrams
    ///where the data is always between 0 and 1 (assumes default Margins and LineWidth). PointCloud is
    ///excellent for large datasets, such as Eye/Bathtub and Spectrum graphs.
    /// </remarks>
    public class NumericAxisEdgeTickProvider : NumericTickProvider
    {
        readonly int gridLineCount;
        IRange<double> fullRange;
        readonly IList<double> majorTicks = new List<double>();
        
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="gridLineCount">Number of Y-Grid Lines</param>
        public NumericAxisEdgeTickProvider(int gridLineCount)
        {
            // -1 or 0 selects the default SciChart spacing; 1 to 100 is a fixed grid line count.
            gridLineCount.AssertInRange(-1, 100, "gridLineCount");
            this.gridLineCount = gridLineCount;
        }
        /// <summary>
        /// Gets the major tick values
        /// </summary>
        /// <param name="axis">Corresponding axis</param>
        /// <returns>Tick values</returns>
        public override IList<double> GetMajorTicks(IAxisParams axis)
        {
            // The full range is cached here for CalculateMajorTicks, so this must run before that
            // method.
            fullRange = axis.GetMaximumRange().AsDoubleRange();
            return CalculateMajorTicks(
                axis.VisibleRange.AsDoubleRange(),
                new DoubleAxisDelta(axis.MinorDelta.ToDouble(), axis.MajorDelta.ToDouble()));
        }

        /// <summary>
        /// Overrides default behaviour to calculate the major tick marks.
        /// </summary>
        /// <param name="tickRange">Visible Y-axis range</param>
        /// <param name="tickDelta">Distance between major ticks</param>
        /// <returns>List of major tick values</returns>
        protected override IList<double> CalculateMajorTicks(IRange<double> tickRange, IAxisDelta<double> tickDelta)
        {
            // The same list is reused and returned on every call, so callers must not keep it
            // across calls.
            majorTicks.Clear();

            // Fixed spacing applies only when the visible range covers the whole full range;
            // zooming inside it falls back to default ticks.
            bool bIsWithin = tickRange.Min <= fullRange.Min && tickRange.Max >= fullRange.Max;

            if (gridLineCount <= 0 || !bIsWithin)
            {
                return CalculateTicks(tickRange, tickDelta.MajorDelta, tickDelta.MajorDelta, majorTicks);
            }

            // Divides the visible span evenly, e.g. range 0 to 1 with 4 lines gives delta 0.25.
            // Zero is accepted by the range check and uses the default ticks above.
            var delta = tickRange.Diff / gridLineCount;
            return CalculateTicks(tickRange, delta, delta, majorTicks) ;
        }     
    }
}
