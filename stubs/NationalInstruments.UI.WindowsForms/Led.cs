// Stand-in for NationalInstruments.UI.WindowsForms.Led (Measurement Studio): a round lamp that
// shows a boolean Value in OnColor or OffColor, with an optional caption beside or above it.
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace NationalInstruments.UI.WindowsForms
{
    public class Led : Control, ISupportInitialize
    {
        private bool value;
        private Color onColor = Color.Lime;
        private Color offColor = Color.DarkGreen;

        public Led()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            CaptionVisible = true;
            CaptionBackColor = Color.Transparent;
            Size = new Size(64, 64);
        }

        public bool Value
        {
            get { return value; }
            set { this.value = value; Invalidate(); }
        }

        public Color OnColor
        {
            get { return onColor; }
            set { onColor = value; Invalidate(); }
        }

        public Color OffColor
        {
            get { return offColor; }
            set { offColor = value; Invalidate(); }
        }

        public LedStyle LedStyle { get; set; }

        public string Caption
        {
            get { return Text; }
            set { Text = value; Invalidate(); }
        }

        public Color CaptionBackColor { get; set; }

        public CaptionPosition CaptionPosition { get; set; }

        public VerticalCaptionOrientation CaptionVerticalOrientation { get; set; }

        public bool CaptionVisible { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            Rectangle lamp = ClientRectangle;
            if (CaptionVisible && !string.IsNullOrEmpty(Caption))
            {
                SizeF size = g.MeasureString(Caption, Font);
                Rectangle captionBox;
                // Any CaptionPosition other than Left puts the caption above the lamp in this
                // stub, and CaptionVerticalOrientation is never read, whereas Measurement Studio's
                // Led places the caption on whichever side is set.
                if (CaptionPosition == CaptionPosition.Left)
                {
                    captionBox = new Rectangle(0, 0, (int)size.Width + 4, Height);
                    lamp = Rectangle.FromLTRB(captionBox.Right, 0, Width, Height);
                }
                else
                {
                    captionBox = new Rectangle(0, 0, Width, (int)size.Height + 2);
                    lamp = Rectangle.FromLTRB(0, captionBox.Bottom, Width, Height);
                }
                using (Brush back = new SolidBrush(CaptionBackColor))
                    g.FillRectangle(back, captionBox);
                using (Brush text = new SolidBrush(ForeColor))
                    g.DrawString(Caption, Font, text, captionBox.X + 2, captionBox.Y + (captionBox.Height - size.Height) / 2);
            }
            int diameter = System.Math.Max(1, System.Math.Min(lamp.Width, lamp.Height) - 4);
            Rectangle circle = new Rectangle(lamp.X + (lamp.Width - diameter) / 2, lamp.Y + (lamp.Height - diameter) / 2, diameter, diameter);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Color color = value ? onColor : offColor;
            using (Brush fill = new SolidBrush(color))
                g.FillEllipse(fill, circle);
            // Only Round3D gets the highlight, and every other LedStyle is drawn as a flat circle
            // in this stub, whereas Measurement Studio's Led also draws square styles.
            if (LedStyle == LedStyle.Round3D)
            {
                using (GraphicsPath path = new GraphicsPath())
                {
                    path.AddEllipse(circle);
                    using (PathGradientBrush shine = new PathGradientBrush(path))
                    {
                        shine.CenterPoint = new PointF(circle.X + circle.Width / 3F, circle.Y + circle.Height / 3F);
                        shine.CenterColor = Color.FromArgb(160, Color.White);
                        shine.SurroundColors = new[] { Color.FromArgb(0, color) };
                        g.FillEllipse(shine, circle);
                    }
                }
            }
            using (Pen rim = new Pen(SystemColors.ControlDark))
                g.DrawEllipse(rim, circle);
            base.OnPaint(e);
        }
    }
}
