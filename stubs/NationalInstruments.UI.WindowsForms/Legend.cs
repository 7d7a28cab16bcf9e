// Stand-in for NationalInstruments.UI.WindowsForms.Legend (Measurement Studio): a control that
// lists its visible items, each a short line in its source plot's color and style followed by the
// item's text, laid out left to right and wrapped to the control's width.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace NationalInstruments.UI.WindowsForms
{
    public class Legend : Control, ISupportInitialize
    {
        private const int SampleLength = 24;

        public Legend()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            Items = new LegendItemCollection();
            Items.ItemAdded += (s, e) =>
            {
                e.Item.Changed += ItemChanged;
                if (e.Item.Source != null) e.Item.Source.AppearanceChanged += ItemChanged;
            };
            Items.ItemRemoved += (s, e) =>
            {
                e.Item.Changed -= ItemChanged;
                if (e.Item.Source != null) e.Item.Source.AppearanceChanged -= ItemChanged;
            };
            Items.Changed += ItemChanged;
        }

        public LegendItemCollection Items { get; private set; }

        /// <summary>
        /// This is stored only: painting ignores it and always lays items out left to right,
        /// wrapping at the control's width.
        /// </summary>
        public LegendItemLayoutMode ItemLayoutMode { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            Invalidate();
        }

        private void ItemChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            float x = 4, y = 4;
            float rowHeight = Font.Height + 4;
            using (Brush text = new SolidBrush(ForeColor))
            {
                foreach (LegendItem item in Items)
                {
                    if (!item.Visible) continue;
                    SizeF size = g.MeasureString(item.Text, Font);
                    float width = SampleLength + 4 + size.Width + 12;
                    if (x > 4 && x + width > Width)
                    {
                        x = 4;
                        y += rowHeight;
                    }
                    XYPlot plot = item.Source;
                    // Only the plot's line is sampled. The point markers that Measurement Studio's
                    // legend also draws are left out in this stub.
                    if (plot != null && plot.LineStyle != LineStyle.None)
                        using (Pen pen = new Pen(plot.LineColor, Math.Max(1F, plot.LineWidth)))
                        {
                            if (plot.LineStyle == LineStyle.Dot) pen.DashStyle = DashStyle.Dot;
                            g.DrawLine(pen, x, y + rowHeight / 2, x + SampleLength, y + rowHeight / 2);
                        }
                    g.DrawString(item.Text, Font, text, x + SampleLength + 4, y + 2);
                    x += width;
                }
            }
            base.OnPaint(e);
        }
    }
}
