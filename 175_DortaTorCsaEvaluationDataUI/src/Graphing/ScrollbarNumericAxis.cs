using SciChart.Charting.Visuals.Axes;

namespace DortaTor.Csa.Evaluation.Data.UI.Graphing
{
    /// <summary>
    /// The numeric x axis of an analysis item's chart (its style, "XAxisStyle", gives it a scrollbar).
    /// </summary>
    public class ScrollbarNumericAxis : NumericAxisForMvvm
    {
    }
}
