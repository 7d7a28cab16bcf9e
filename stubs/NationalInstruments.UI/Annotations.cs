// Stand-in for NationalInstruments.UI.XYAnnotation, XYRangeAnnotation and
// AnnotationCaptionAlignment (Measurement Studio): a marked X/Y region of a graph (filled, with
// border and caption), placed against one X and one Y axis.
using System;
using System.Drawing;

namespace NationalInstruments.UI
{
    public abstract class XYAnnotation
    {
        private bool visible = true;
        private string caption = string.Empty;

        protected XYAnnotation()
        {
            CaptionForeColor = Color.Black;
            CaptionAlignment = new AnnotationCaptionAlignment(BoundsAlignment.None, 0F, 0F);
            ArrowColor = Color.Black;
        }

        /// <summary>Raised when anything that changes the drawing is set.</summary>
        public event EventHandler Changed;

        public XAxis XAxis { get; set; }

        public YAxis YAxis { get; set; }

        public string Caption
        {
            get { return caption; }
            set { caption = value ?? string.Empty; OnChanged(); }
        }

        public Color CaptionForeColor { get; set; }

        public AnnotationCaptionAlignment CaptionAlignment { get; set; }

        public Color ArrowColor { get; set; }

        public bool ArrowVisible { get; set; }

        public AnnotationInteractionMode InteractionMode { get; set; }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; OnChanged(); }
        }

        protected void OnChanged()
        {
            EventHandler handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    public class XYRangeAnnotation : XYAnnotation
    {
        private Range xRange = new Range(0, 1);
        private Range yRange = new Range(0, 1);

        public XYRangeAnnotation()
        {
            RangeFillColor = Color.Gray;
            RangeLineColor = Color.Black;
        }

        public Range XRange
        {
            get { return xRange; }
            set { xRange = value ?? throw new ArgumentNullException("value"); OnChanged(); }
        }

        public Range YRange
        {
            get { return yRange; }
            set { yRange = value ?? throw new ArgumentNullException("value"); OnChanged(); }
        }

        public Color RangeFillColor { get; set; }

        public FillStyle RangeFillStyle { get; set; }

        public Color RangeLineColor { get; set; }

        public LineStyle RangeLineStyle { get; set; }
    }

    /// <summary>Where an annotation's caption stands: offset in pixels from the region's top left corner.</summary>
    public sealed class AnnotationCaptionAlignment
    {
        public AnnotationCaptionAlignment(BoundsAlignment alignment, float xOffset, float yOffset)
        {
            Alignment = alignment;
            XOffset = xOffset;
            YOffset = yOffset;
        }

        public BoundsAlignment Alignment { get; private set; }

        public float XOffset { get; private set; }

        public float YOffset { get; private set; }
    }
}
