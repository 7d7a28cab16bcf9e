// Stand-in for NationalInstruments.UI.XAxis, YAxis and their divisions (Measurement Studio): an axis
// of a graph, with its caption, range (fixed, or following the data of its plots), scale type,
// divisions and custom divisions. The graph control in NationalInstruments.UI.WindowsForms draws it.
using System;
using System.Collections.ObjectModel;
using System.Drawing;

namespace NationalInstruments.UI
{
    public abstract class Axis
    {
        private Range range = new Range(0, 10);
        private bool visible = true;
        private string caption = string.Empty;

        protected Axis()
        {
            Mode = AxisMode.AutoScaleExact;
            MajorDivisions = new AxisDivisions(this);
            CustomDivisions = new AxisCustomDivisionCollection(this);
            AutoSpacing = true;
            BaseLineColor = Color.Empty;
        }

        /// <summary>Raised when the range changes, set from code or by autoscaling.</summary>
        public event EventHandler RangeChanged;

        /// <summary>Raised when anything that changes the drawing is set.</summary>
        public event EventHandler Changed;

        public string Caption
        {
            get { return caption; }
            set { caption = value ?? string.Empty; OnChanged(); }
        }

        public AxisMode Mode { get; set; }

        public Range Range
        {
            get { return range; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                if (value.Equals(range)) return;
                range = value;
                EventHandler handler = RangeChanged;
                if (handler != null) handler(this, EventArgs.Empty);
                OnChanged();
            }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; OnChanged(); }
        }

        public ScaleType ScaleType { get; set; }

        public ScaleInteractionMode InteractionMode { get; set; }

        /// <summary>The format in which the user edits the axis range.</summary>
        public NumericFormatMode EditRangeNumericFormatMode { get; set; }

        public AxisDivisions MajorDivisions { get; private set; }

        public AxisCustomDivisionCollection CustomDivisions { get; private set; }

        /// <summary>True: division spacing is chosen from the range; false: MajorDivisions.Base and Interval set it.</summary>
        public bool AutoSpacing { get; set; }

        public Color BaseLineColor { get; set; }

        public bool OriginLineVisible { get; set; }

        internal void OnChanged()
        {
            EventHandler handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    public class XAxis : Axis
    {
    }

    public class YAxis : Axis
    {
        public YAxisPosition Position { get; set; }
    }

    /// <summary>The major divisions of an axis: labels, ticks and grid lines.</summary>
    public class AxisDivisions
    {
        private readonly Axis owner;

        internal AxisDivisions(Axis owner)
        {
            this.owner = owner;
            LabelVisible = true;
            TickVisible = true;
            GridColor = Color.LightGray;
            Interval = 1;
        }

        public FormatString LabelFormat { get; set; }

        public bool LabelVisible { get; set; }

        public bool TickVisible { get; set; }

        public bool GridVisible { get; set; }

        public Color GridColor { get; set; }

        public LineStyle GridLineStyle { get; set; }

        /// <summary>Spacing of the divisions when the axis does not choose it (AutoSpacing false).</summary>
        public double Interval { get; set; }

        /// <summary>A value that falls on a division when the axis does not choose the spacing.</summary>
        public double Base { get; set; }
    }

    /// <summary>A labelled mark at one value of an axis.</summary>
    public class AxisCustomDivision
    {
        public AxisCustomDivision()
        {
            Text = string.Empty;
            LineWidth = 1F;
        }

        public double Value { get; set; }

        public string Text { get; set; }

        public float LineWidth { get; set; }
    }

    public class AxisCustomDivisionCollection : Collection<AxisCustomDivision>
    {
        private readonly Axis owner;

        internal AxisCustomDivisionCollection(Axis owner)
        {
            this.owner = owner;
        }

        public void AddRange(AxisCustomDivision[] divisions)
        {
            foreach (AxisCustomDivision division in divisions)
                Add(division);
        }

        protected override void InsertItem(int index, AxisCustomDivision item)
        {
            base.InsertItem(index, item);
            owner.OnChanged();
        }
    }
}
