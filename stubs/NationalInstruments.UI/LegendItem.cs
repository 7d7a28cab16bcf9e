// Stand-in for NationalInstruments.UI.LegendItem (Measurement Studio): one entry of a legend, the
// text shown beside a sample line of its source plot.
using System;

namespace NationalInstruments.UI
{
    public class LegendItem
    {
        private string text = string.Empty;
        private bool visible = true;
        private XYPlot source;

        public LegendItem()
        {
        }

        public LegendItem(XYPlot source, string text)
        {
            this.source = source;
            this.text = text ?? string.Empty;
        }

        /// <summary>Raised when anything that changes the drawing is set.</summary>
        public event EventHandler Changed;

        public XYPlot Source
        {
            get { return source; }
            set { source = value; OnChanged(); }
        }

        public string Text
        {
            get { return text; }
            set { text = value ?? string.Empty; OnChanged(); }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; OnChanged(); }
        }

        private void OnChanged()
        {
            EventHandler handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
