/*
 * Implements a filter block that passes its input clock frequency through to the output only when
 * it is at or above a threshold, and outputs zero otherwise. The threshold comes from one of three
 * styles: a value checked against a min/max range, a value that must appear in a comma-separated
 * list, or the computed N1 + N2/N3. The style, list and range setters record validation errors but
 * still keep what they are given. They then reassign Value to itself, so the current threshold is
 * rechecked under the new rules and the outputs are recomputed. Settings are saved to and restored
 * from XML attributes, with the style restored first and Value last.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    public class HighPassFilterBlock : Block
    {
        /// <summary>
        /// Selects how the threshold is entered. Exactly one style is active at a time, and the
        /// IsRange, IsDiscrete and IsCalculated flags are views of it.
        /// </summary>
        public enum ValueInputStyle
        {
            Range,
            DiscreteValues,
            Calculated,
        }

        private readonly BlockPort inputSignalPort;
        private readonly BlockPort outputSignalPort;

        /// <summary>
        /// Starts as Range, the first enum member, until a setter or deserialization changes it.
        /// </summary>
        private ValueInputStyle inputStyle;
        /// <summary>
        /// Threshold in the same units as the input clock frequency. The default of 22000 is both
        /// inside the default range and an entry of the default list.
        /// </summary>
        private decimal value = 22 * 1000;
        private decimal calcN1 = 0M;
        private decimal calcN2 = 1M;
        private decimal calcN3 = 2M;
        private decimal[] discreteValues = new[] { 11 * 1000M, 22 * 1000M, 44 * 1000M, 88 * 1000M };
        private decimal minValue = 2.4M * 1000M;
        private decimal maxValue = 88M * 1000M;
        
        public HighPassFilterBlock()
        {
            DisplayName = "High Pass Filter";

            inputSignalPort = AddPort("Input", BlockPortDirection.Input).AddDigitalData().RequireData<ClockData>();
            outputSignalPort = AddPort("Output", BlockPortDirection.Output, 1d).AddDigitalData().RequireData<ClockData>();
        }

        public override string BlockCategory { get { return "Common Blocks"; } }
        public override string Description { get { return "A block that filters to pass high frequencies from an input signal"; } }
        public override double DefaultHeight { get { return (double)Application.Current.FindResource("smallBlockHeight"); } }
        public override double DefaultWidth { get { return (double)Application.Current.FindResource("mediumBlockWidth"); } }
        public override Type PropertiesEditorType { get { return typeof(FilterBlockPropertiesEditor); } }
        public override Type RuntimeEditorType { get { return typeof(FilterBlockRuntimeEditor); } }

        public bool IsDiscrete
        {
            get { return InputStyle == ValueInputStyle.DiscreteValues; }
            set 
            {
                // Passing false does not switch to another style; it reassigns the current one,
                // which still raises the flag notifications and rechecks Value.
                InputStyle = value ? ValueInputStyle.DiscreteValues : InputStyle;
                // Reassigning the getter's result re-runs the setter's validation for the new
                // style. Because the getter maps 0 to 1, a stored 0 becomes 1 here.
                Value = Value;
            }
        }

        public String DiscreteValues
        {
            get { return String.Join(",", discreteValues); }
            set
            {
                // Old list errors are cleared first, so only problems with the new text remain
                // reported.
                Validation.ClearErrors(() => DiscreteValues);

                try
                {
                    // Empty pieces are dropped, so null, "" or ",,," all produce an empty list.
                    // For example, "11000,,22000" yields two values. If any piece fails to parse,
                    // the exception is thrown before the assignment, and the previous list stays
                    // in place.
                    discreteValues = (value ?? String.Empty).Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).Select(decimal.Parse).ToArray();
                    // A non-positive entry is flagged but still kept in the list.
                    if (discreteValues.Any(v => v <= 0)) { Validation.AddError(() => DiscreteValues, ValidationMessageCode.InvalidProperty, "Filter values must be positive"); }
                    OnPropertyChanged("DiscreteValues");
                    // Rechecks the current threshold against the new list. For example, with a
                    // list of "11000,44000" and Value 22000, a "must be in" error is added.
                    Value = Value;
                }
                catch (FormatException)
                {
                    Validation.AddError(() => DiscreteValues, ValidationMessageCode.InvalidProperty,
                        "The list of values needs to be numbers separated by commas");
                }
            }
        }

        public bool IsRange 
        { 
            get { return InputStyle == ValueInputStyle.Range; } 
            set 
            {
                // Unlike the other two flags, this setter has no Value = Value call of its own;
                // the InputStyle setter does the recheck.
                InputStyle = value ? ValueInputStyle.Range : InputStyle;
            }
        }

        public decimal MinValue
        {
            get { return minValue; }
            set
            {
                Validation.ClearErrors(() => MinValue);
                // The error is recorded, but the value is still stored below, so a non-positive
                // minimum can be in effect.
                if (value <= 0) { Validation.AddError(() => MinValue, ValidationMessageCode.PropertyOutOfValidRange, "The minimum value must be positive"); }

                minValue = value;
                OnPropertyChanged("MinValue");
                // Rechecks the threshold against the new bound. For example, raising the minimum
                // to 30000 while Value is 22000 adds the ">= 30000" error.
                Value = Value;
            }
        }

        public decimal MaxValue
        {
            get { return maxValue; }
            set
            {
                Validation.ClearErrors(() => MaxValue);
                if (value <= 0) { Validation.AddError(() => MaxValue, ValidationMessageCode.PropertyOutOfValidRange, "The maximum value must be positive"); }

                maxValue = value;
                OnPropertyChanged("MaxValue");
                // Revalidates Value against the new upper bound, in the same way MinValue does for
                // the lower one.
                Value = Value;
            }
        }

        public bool IsCalculated
        {
            get { return InputStyle == ValueInputStyle.Calculated; }
            set
            {
                InputStyle = value ? ValueInputStyle.Calculated : InputStyle;
                Value = Value;
            }
        }

        public decimal CalcN1
        {
            get { return calcN1; }
            set
            {
                // N1 and N2 have no validation of their own. Any change refreshes the display and
                // recomputes the outputs immediately.
                calcN1 = value;
                OnPropertyChanged("CalcN1");
                OnPropertyChanged("DisplayValue");
                CalculateOutputs();
            }
        }

        public decimal CalcN2
        {
            get { return calcN2; }
            set
            {
                calcN2 = value;
                OnPropertyChanged("CalcN2");
                OnPropertyChanged("DisplayValue");
                CalculateOutputs();
            }
        }

        public decimal CalcN3
        {
            get { return calcN3; }
            set
            {
                Validation.ClearErrors(() => CalcN3);
                // A zero divisor is flagged but still stored. DoCalculateOutputs then divides by 1
                // in its place.
                if (value == 0) { Validation.AddError(() => CalcN3, ValidationMessageCode.PropertyOutOfValidRange, "We can't divide by zero"); }

                calcN3 = value;
                OnPropertyChanged("CalcN3");
                OnPropertyChanged("DisplayValue");
                CalculateOutputs();
            }
        }

        public decimal Value
        {
            // A stored 0 is never returned; the getter reports 1. Comparisons and serialization
            // therefore see 1 instead of 0.
            get { return value != 0 ? value : 1; }
            set
            {
                Validation.ClearErrors(() => Value);

                // In Calculated style, the threshold comes from N1..N3, so the incoming value is
                // discarded without being stored, and only the display is refreshed.
                if (IsCalculated)
                {
                    OnPropertyChanged("DisplayValue");
                    return;
                }

                // Only the first matching rule adds an error. The value is stored whether or not
                // any rule fired, so an invalid threshold can still be the one in effect.
                if (IsDiscrete && !discreteValues.Contains(value)) { Validation.AddError(() => Value, ValidationMessageCode.PropertyOutOfValidRange, "Filter value must be in (" + String.Join(", ", discreteValues) + ")"); }
                else if (IsRange && value < minValue) { Validation.AddError(() => Value, ValidationMessageCode.PropertyOutOfValidRange, "Filter value must be >= " + minValue.ToString()); }
                else if (IsRange && value > maxValue) { Validation.AddError(() => Value, ValidationMessageCode.PropertyOutOfValidRange, "Filter value must be <= " + maxValue.ToString()); }
                else if (value == 0) { Validation.AddError(() => Value, ValidationMessageCode.PropertyOutOfValidRange, "We can't divide by zero"); }

                this.value = value;
                OnPropertyChanged("Value");
                OnPropertyChanged("DisplayValue");
                // Recomputes the output frequency with the new threshold right away.
                CalculateOutputs();
            }
        }

        public String DisplayValue
        {
            get
            {
                // Range and Discrete styles show the single threshold. Every other style, meaning
                // Calculated, shows the formula parts.
                if (IsRange || IsDiscrete) { return ">={0:0,000}".FormatCurrent(Value); }
                else { return ">= {0:0,000}+{1}/{2}".FormatCurrent(CalcN1, CalcN2, CalcN3); }
            }
        }

        public BlockPort InputSignalPort { get { return inputSignalPort; } }
        public BlockPort OutputSignalPort { get { return outputSignalPort; } }

        protected ValueInputStyle InputStyle
        {
            get { return inputStyle; }
            set
            {
                inputStyle = value;
                OnPropertyChanged("IsDiscrete");
                OnPropertyChanged("IsRange");
                OnPropertyChanged("IsCalculated");
                // Rechecks Value under the new style's rules. Unless the new style is Calculated,
                // this also recomputes the outputs.
                Value = Value;
            }
        }

        protected override void DoCalculateOutputs()
        {
            // A disabled block forces the output to 0 Hz and clears the tooltip, whatever the
            // input.
            if (!IsEnabled)
            {
                outputSignalPort.ClockData.Frequency = 0;
                ToolTip = null;
                return;
            }

            if (IsRange || IsDiscrete)
            {
                // Passes the input frequency through unchanged when it is at or above the
                // threshold, and outputs 0 otherwise. For example, with a threshold of 22000, an
                // input of 44000 gives 44000 and an input of 11000 gives 0.
                outputSignalPort.ClockData.Frequency = inputSignalPort.ClockData.Frequency >= Value ? inputSignalPort.ClockData.Frequency : 0;
            }
            else if (IsCalculated)
            {
                // With the defaults 0, 1 and 2, the threshold is 0 + 1/2 = 0.5, so any input of
                // 0.5 or more passes. A zero N3 is treated as 1, so 0, 1 and 0 would give 1.
                var y = CalcN1 + CalcN2 / (CalcN3 == 0 ? 1 : CalcN3);
                outputSignalPort.ClockData.Frequency = inputSignalPort.ClockData.Frequency >= y ? inputSignalPort.ClockData.Frequency : 0;
            }

            // Appends the current input and output frequencies to the allowable-range text for
            // hover display.
            ToolTip = AllowableFrequencyRangeInfo
                .ConcatenateWithNewLines(
                    "Input signal = {0}".FormatCurrent(inputSignalPort.ClockData.Frequency.ToFrequencyString(2)),
                    "Output signal = {0}".FormatCurrent(outputSignalPort.ClockData.Frequency.ToFrequencyString(2)));
        }

        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                info.SetAttributeValue("InputStyle", inputStyle);
                info.SetAttributeValue("DiscreteValues", DiscreteValues);
                info.SetAttributeValue("MinValue", MinValue);
                info.SetAttributeValue("MaxValue", MaxValue);
                info.SetAttributeValue("CalcN1", CalcN1);
                info.SetAttributeValue("CalcN2", CalcN2);
                info.SetAttributeValue("CalcN3", CalcN3);
                // Value is written through its getter, so a stored 0 is saved as 1.
                info.SetAttributeValue("Value", Value);
            }
        }

        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // For backwards-compatibility reasons we will continue to look at IsDiscrete to determine input style.
                var valueInputStyle = info.Attribute("InputStyle");
                // A missing attribute keeps the current style. An unparsable one falls back to
                // Range. TryParse writes directly to the field, so no change notifications fire at
                // this point.
                if (valueInputStyle != null && !Enum.TryParse(valueInputStyle.Value, out inputStyle))
                {
                    inputStyle = ValueInputStyle.Range;
                }
                // If the old IsDiscrete attribute is true, it overrides the style read above. If
                // it is absent or false, the style is kept, but notifications and a Value recheck
                // still happen.
                IsDiscrete = info.AttributeValue("IsDiscrete", false);

                // The list and bounds are loaded before Value, so that Value is validated against
                // the restored rules rather than the defaults.
                DiscreteValues = info.AttributeValue("DiscreteValues", DiscreteValues);
                MinValue = info.AttributeValue("MinValue", MinValue);
                MaxValue = info.AttributeValue("MaxValue", MaxValue);
                CalcN1 = info.AttributeValue("CalcN1", CalcN1);
                CalcN2 = info.AttributeValue("CalcN2", CalcN2);
                CalcN3 = info.AttributeValue("CalcN3", CalcN3);
                Value = info.AttributeValue("Value", Value);
            }
        }
    }
}
