// Stand-in for NationalInstruments.UI.WindowsForms.NumericEdit (Measurement Studio): a spin box
// (an UpDownBase, as the designers cast it) that holds a number. It shows the value in its
// FormatMode, takes typed text on Enter or when it loses focus, steps with the arrow keys and
// buttons, coerces every value (CoercionMode, then Range and OutOfRangeMode), and raises
// ValueChanged when the value changes and AfterChangeValue after each accepted change
// (Action.OnAccessor when set from code).
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace NationalInstruments.UI.WindowsForms
{
    public class NumericEdit : UpDownBase, INumericControl, ISupportInitialize
    {
        private double value;
        private Range range = new Range(double.NegativeInfinity, double.PositiveInfinity);
        private double coercionInterval = 1.0;
        private double coercionIntervalBase;
        private NumericCoercionMode coercionMode = NumericCoercionMode.None;
        private NumericFormatMode formatMode = NumericFormatMode.CreateGenericMode("G");
        private NumericEditInteractionModes interactionMode = NumericEditInteractionModes.Default;
        private bool initializing;

        public NumericEdit()
        {
            OutOfRangeMode = NumericOutOfRangeMode.CoerceToRange;
            UpdateEditText();
        }

        public event EventHandler ValueChanged;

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
                if (value == null) throw new ArgumentNullException("value");
                range = value;
                if (!initializing && !range.Contains(this.value))
                    Apply(this.value, Action.OnAccessor);
            }
        }

        public double CoercionInterval
        {
            get { return coercionInterval; }
            set
            {
                if (!(value > 0)) throw new ArgumentOutOfRangeException("value", "The coercion interval must be positive.");
                coercionInterval = value;
            }
        }

        public double CoercionIntervalBase
        {
            get { return coercionIntervalBase; }
            set { coercionIntervalBase = value; }
        }

        public NumericCoercionMode CoercionMode
        {
            get { return coercionMode; }
            set { coercionMode = value ?? NumericCoercionMode.None; }
        }

        public NumericOutOfRangeMode OutOfRangeMode { get; set; }

        public NumericFormatMode FormatMode
        {
            get { return formatMode; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                formatMode = value;
                UpdateEditText();
            }
        }

        public NumericEditInteractionModes InteractionMode
        {
            get { return interactionMode; }
            set
            {
                interactionMode = value;
                ReadOnly = (value & NumericEditInteractionModes.TextInput) == 0;
                InterceptArrowKeys = (value & NumericEditInteractionModes.ArrowKeys) != 0;
            }
        }

        public NumericEditValidationMode ValidationMode { get; set; }

        public void BeginInit()
        {
            initializing = true;
        }

        public void EndInit()
        {
            initializing = false;
            if (!range.Contains(value))
                Apply(value, Action.OnAccessor);
            UpdateEditText();
        }

        public override void UpButton()
        {
            Step(true);
        }

        public override void DownButton()
        {
            Step(false);
        }

        /// <summary>
        /// An auto-sized box keeps the height of its text (Mono's UpDownBase would give it 4 pixels).
        /// </summary>
        public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize)
        {
            return new System.Drawing.Size(base.GetPreferredSize(proposedSize).Width, PreferredHeight);
        }

        /// <summary>Shows the value in the format mode.</summary>
        protected override void UpdateEditText()
        {
            string text = formatMode.FormatDouble(value);
            if (Text == text) return;
            ChangingText = true;
            Text = text;
            ChangingText = false;
        }

        /// <summary>Takes the typed text as the value; text that is no number, or is refused, is replaced by the value.</summary>
        protected override void ValidateEditText()
        {
            if (!UserEdit) return;
            UserEdit = false;
            double typed;
            if (!ReadOnly && formatMode.TryParse(Text, out typed))
                Apply(typed, Action.KeyPressed);
            else
                UpdateEditText();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The typed value is taken before the KeyDown handlers run, so they read it.
            if (e.KeyCode == Keys.Return)
                ValidateEditText();
            base.OnKeyDown(e);
        }

        private void Step(bool up)
        {
            if ((interactionMode & NumericEditInteractionModes.ArrowKeys) == 0) return;
            ValidateEditText();
            NumericCoercionModeArgs args = new NumericCoercionModeArgs(value);
            Apply(up ? coercionMode.GetNextValue(this, args) : coercionMode.GetPreviousValue(this, args), Action.Increment);
        }

        private void Apply(double requested, Action action)
        {
            double coerced = coercionMode.CoerceValue(this, new NumericCoercionModeArgs(requested));
            if (!range.Contains(coerced))
            {
                bool refuse = OutOfRangeMode == NumericOutOfRangeMode.Ignore
                    || (OutOfRangeMode == NumericOutOfRangeMode.CoerceAndIgnoreChanges && action != Action.OnAccessor);
                if (refuse || double.IsNaN(coerced))
                {
                    UpdateEditText();
                    return;
                }
                coerced = Math.Max(range.Minimum, Math.Min(range.Maximum, coerced));
            }
            double old = value;
            value = coerced;
            UpdateEditText();
            if (!old.Equals(coerced))
                OnValueChanged(EventArgs.Empty);
            OnAfterChangeValue(new AfterChangeNumericValueEventArgs(old, coerced, action));
        }

        protected virtual void OnValueChanged(EventArgs e)
        {
            EventHandler handler = ValueChanged;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnAfterChangeValue(AfterChangeNumericValueEventArgs e)
        {
            AfterChangeNumericValueEventHandler handler = AfterChangeValue;
            if (handler != null) handler(this, e);
        }
    }
}
