/*
 * Paints a Label's text rotated by a settable angle in degrees. The angle is brought into the
 * range [0, 360). When AutoSize is on, the control is resized to fit the rotated text. One of four
 * quadrant branches then picks a start offset, rotates the Graphics and draws the string in
 * ForeColor. Setting Rotation invalidates the control, so the next paint uses the new angle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DortaTor.Vector.Common
{
    public class RotationLabel : Label
    {
        private float rotation;

        protected override void OnPaint(PaintEventArgs e)
        {
            // draw rotated label by drawing rotated string
            float rot = rotation % 360;
            // C# % keeps the sign of the dividend, so -30 % 360 is -30, and adding 360 gives 330.
            if (rot < 0) rot += 360;
            SizeF strSize = e.Graphics.MeasureString(Text, Font);
            if (AutoSize)
            {
                // These are the bounds of a w-by-h box rotated by rot: width = w|cos| + h|sin| and
                // height = w|sin| + h|cos|. At 90 degrees width and height swap.
                int width = (int)(strSize.Width * Math.Abs(Math.Cos(rot*Math.PI/180)) + strSize.Height * Math.Abs(Math.Sin(rot*Math.PI/180)));
                int height = (int)(strSize.Width*Math.Abs(Math.Sin(rot*Math.PI/180)) + strSize.Height*Math.Abs(Math.Cos(rot*Math.PI/180)));
                UpdateBounds(Location.X, Location.Y, width, height, width, height);
            }
            if (rot >= 0 && rot <= 90)
            {
                float dx = (float)(strSize.Height / 2.0) * (float)Math.Sin(2 * rot * (Math.PI / 180));
                float dy = -strSize.Height * (float)Math.Sin(rot * Math.PI / 180);
                e.Graphics.RotateTransform(rot);
                using (Brush brush = new SolidBrush(ForeColor))
                    e.Graphics.DrawString(Text, Font, brush, new PointF(dx, dy));
            }
            else if (rot > 90 && rot <= 180)
            {
                // Only the part over 90 degrees feeds the offset sines, and RotateTransform below
                // adds the 90 back.
                rot -= 90;
                float dy = -strSize.Height * (float)Math.Sin(rot * Math.PI / 180);
                float dx = -strSize.Width * (float)Math.Sin(rot * Math.PI / 180);
                e.Graphics.RotateTransform(rot+90);
                using (Brush brush = new SolidBrush(ForeColor))
                    e.Graphics.DrawString(Text, Font, brush, new PointF(dx, dy));
            }
            else if (rot > 180 && rot <= 270)
            {
                rot -= 180;
                float dx = (strSize.Height/4) * (float)Math.Sin(rot * Math.PI / 180);
                // The point below is built as PointF(dy, dx), so this width-based value becomes
                // the x coordinate.
                float dy = -strSize.Width * (float)Math.Sin(rot * Math.PI / 180);
                e.Graphics.RotateTransform(rot+180);
                using (Brush brush = new SolidBrush(ForeColor))
                    e.Graphics.DrawString(Text, Font, brush, new PointF(dy, dx));
            }
            else if (rot > 270 && rot < 360)
            {
                // Offsets move the rotated string down by its width times the sine of the
                // remaining angle to 360.
                float rad = (360 - rot) * (float)(Math.PI / 180);
                float dx = -strSize.Width * (float)(Math.Sin(rad) * Math.Sin(rad));
                float dy = strSize.Width * (float)(Math.Sin(rad) * Math.Cos(rad));
                e.Graphics.RotateTransform(rot);
                using (Brush brush = new SolidBrush(ForeColor))
                    e.Graphics.DrawString(Text, Font, brush, new PointF(dx, dy));
            }
        }

        /// <summary>
        /// This is the property for rotation of the label control.
        /// </summary>
        public float Rotation
        {
            get { return rotation; }
            set
            {
                // Invalidate queues a repaint, so OnPaint redraws with the new angle.
                rotation = value;
                Invalidate();
            }
        }
    }
}
