// Stand-in for NationalInstruments.UI.WindowsForms.Tank (Measurement Studio): a level indicator
// filled in FillColor to Value within Range (upwards when tall, rightwards when wide), with the
// range ends written on the ScalePosition side. With DragPointer the user sets the level with the
// mouse; SnapPointer rounds it to whole numbers. AfterChangeValue follows each change: OnAccessor
// when set from code, MouseButtonPressed while the pointer is dragged, MouseButtonReleased when it
// is let go.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NationalInstruments.UI.WindowsForms
{
    /// <summary>
    /// Every change to the level, whether from code, from a new Range or from the mouse, goes
    /// through Apply. Apply clamps the value to Range, repaints, and raises AfterChangeValue with
    /// the old value, the new value and the action.
    /// </summary>
    public class Tank : Control, ISupportInitialize
    {
        private const int ScaleSize = 28;
        private double value;
        private Range range = new Range(0, 10);
        private Color fillColor = Color.DodgerBlue;

        public Tank()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            CaptionVisible = true;
            Size = new Size(60, 120);
        }

        public event AfterChangeNumericValueEventHandler AfterChangeValue;

        public double Value
        {
            get { return value; }
            set { Apply(value, Action.OnAccessor); }
        }

        public Range Range
        {
            get { return range; }
            set
            {
                range = value ?? throw new ArgumentNullException("value");
                Value = this.value;
            }
        }

        public Color FillColor
        {
            get { return fillColor; }
            set { fillColor = value; Invalidate(); }
        }

        public LinearNumericPointerInteractionModes InteractionMode { get; set; }

        public NumericScalePosition ScalePosition { get; set; }

        public TankStyle TankStyle { get; set; }

        /// <summary>
        /// CaptionVisible is stored, but nothing in this stub reads it, so no caption is ever
        /// drawn. In the library's Tank, setting it to true shows the control's caption.
        /// </summary>
        public bool CaptionVisible { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            Invalidate();
        }

        private bool Horizontal
        {
            get { return Width > Height; }
        }

        private Rectangle Body()
        {
            int left = ScalePosition == NumericScalePosition.Right ? 2 : ScaleSize;
            return new Rectangle(left, 2, Math.Max(1, Width - ScaleSize - 4), Math.Max(1, Height - 4));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            Rectangle body = Body();
            double span = range.Maximum - range.Minimum;
            double fraction = span > 0 && !double.IsInfinity(span) ? (value - range.Minimum) / span : 0;
            g.FillRectangle(SystemBrushes.Window, body);
            Rectangle level = Horizontal
                ? new Rectangle(body.X, body.Y, (int)(body.Width * fraction), body.Height)
                : new Rectangle(body.X, body.Bottom - (int)(body.Height * fraction), body.Width, (int)(body.Height * fraction));
            using (Brush fill = new SolidBrush(fillColor))
                g.FillRectangle(fill, level);
            if (TankStyle == TankStyle.Raised3D)
                ControlPaint.DrawBorder3D(g, body, Border3DStyle.Sunken);
            else
                g.DrawRectangle(SystemPens.ControlDark, body);
            using (Brush text = new SolidBrush(ForeColor))
            {
                string low = range.Minimum.ToString("G4"), high = range.Maximum.ToString("G4");
                float scaleX = ScalePosition == NumericScalePosition.Right ? body.Right + 3 : 1;
                if (Horizontal)
                {
                    g.DrawString(low, Font, text, scaleX, body.Bottom - Font.Height);
                    g.DrawString(high, Font, text, scaleX, body.Top);
                }
                else
                {
                    g.DrawString(high, Font, text, scaleX, body.Top);
                    g.DrawString(low, Font, text, scaleX, body.Bottom - Font.Height);
                }
            }
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left) SetFromMouse(e.Location);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left) SetFromMouse(e.Location);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left) SetFromMouse(e.Location, Action.MouseButtonReleased);
        }

        private void Apply(double requested, Action action)
        {
            double old = this.value;
            this.value = Math.Max(range.Minimum, Math.Min(range.Maximum, requested));
            Invalidate();
            AfterChangeNumericValueEventHandler handler = AfterChangeValue;
            if (handler != null) handler(this, new AfterChangeNumericValueEventArgs(old, this.value, action));
        }

        private void SetFromMouse(Point p, Action action = Action.MouseButtonPressed)
        {
            if ((InteractionMode & LinearNumericPointerInteractionModes.DragPointer) == 0) return;
            Rectangle body = Body();
            double fraction = Horizontal
                ? (p.X - body.X) / (double)body.Width
                : (body.Bottom - p.Y) / (double)body.Height;
            double v = range.Minimum + Math.Max(0, Math.Min(1, fraction)) * (range.Maximum - range.Minimum);
            if ((InteractionMode & LinearNumericPointerInteractionModes.SnapPointer) != 0)
                v = Math.Round(v);
            Apply(v, action);
        }
    }
}
