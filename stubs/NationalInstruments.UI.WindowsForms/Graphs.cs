// Stand-in for NationalInstruments.UI.WindowsForms.WaveformGraph and ScatterGraph (Measurement
// Studio): a graph of waveform plots (equally spaced samples) and one of scatter plots (X/Y
// pairs); drawing, scaling and zooming are in XYGraph.
using System.Collections.Generic;
using NationalInstruments.UI.WaveformGraphSupport;

namespace NationalInstruments.UI.WindowsForms
{
    public class WaveformGraph : XYGraph
    {
        public WaveformGraph()
        {
            Plots = new WaveformPlotCollection();
            Plots.ItemAdded += (s, e) => AttachPlot(e.Item);
            Plots.ItemRemoved += (s, e) => DetachPlot(e.Item);
            Plots.Changed += (s, e) => Rescale();
        }

        public WaveformPlotCollection Plots { get; private set; }

        protected override IEnumerable<XYPlot> GetPlots()
        {
            foreach (WaveformPlot plot in Plots) yield return plot;
        }
    }

    public class ScatterGraph : XYGraph
    {
        public ScatterGraph()
        {
            Plots = new ScatterPlotCollection();
            Plots.ItemAdded += (s, e) => AttachPlot(e.Item);
            Plots.ItemRemoved += (s, e) => DetachPlot(e.Item);
            Plots.Changed += (s, e) => Rescale();
        }

        public ScatterPlotCollection Plots { get; private set; }

        protected override IEnumerable<XYPlot> GetPlots()
        {
            foreach (ScatterPlot plot in Plots) yield return plot;
        }
    }
}
