/*
 * Implements a block with the same configuration model as the high-pass filter: a range, a
 * discrete list or an N1 + N2/N3 formula, each validated and stored, and saved as XML attributes.
 * Its output calculation copies the whole input port data to the output whenever the block is
 * enabled, without comparing it to the configured value. The configured value affects the
 * validation messages and the "<=" text shown for the block. As in its sibling, the setters
 * revalidate Value after changes, and DeserializeBlockInformation restores the style first and
 * Value last.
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
    public class LowPassFilterBlock : Block
    {
        /// <summary>
        /// The three ways the value can be entered. Only one is active, and it is read through the
        /// IsRange, IsDiscrete and IsCalculated flags.
        /// </summary>
        public enum ValueInputStyle
        {
            Range,
            DiscreteValues,
            Calculated,
        }

        private readonly BlockPort inputSignalPort;
        private readonly BlockPort outputSignalPort;

        private ValueInputStyle inputStyle;
        /// <summary>
        /// The starting value of 22000 lies in the default range and is one of the default list
        /// entries, so a new block has no validation errors.
        /// </summary>
        private decimal value = 22 * 1000;
        private decimal calcN1 = 0M;
        private decimal calcN2 = 1M;
        private decimal calcN3 = 2M;
        private decimal[] discreteValues = new[] { 11 * 1000M, 22 * 1000M, 44 * 1000M, 88 * 1000M };
        private decimal minValue = 2.4M * 1000M;
        private decimal maxValue = 88M * 1000M;
        
        public LowPassFilterBlock()
        {
            DisplayName = "Low Pass Filter";

            inputSignalPort = AddPort("Input", BlockPortDirection.Input).AddDigitalData().RequireData<ClockData>();
            outputSignalPort = AddPort("Output", BlockPortDirection.Output, 1d).AddDigitalData().RequireData<ClockData>();
        }

        public override string BlockCategory { get { return "Common Blocks"; } }
        public override string Description { get { return "A block that filters to pass low frequencies from an input signal"; } }
        public override double DefaultHeight { get { return (double)Application.Current.FindResource("smallBlockHeight"); } }
        public override double DefaultWidth { get { return (double)Application.Current.FindResource("mediumBlockWidth"); } }
        public override Type PropertiesEditorType { get { return typeof(FilterBlockPropertiesEditor); } }
        public override Type RuntimeEditorType { get { return typeof(FilterBlockRuntimeEditor); } }

        public bool IsDiscrete
        {
            get { return InputStyle == ValueInputStyle.DiscreteValues; }
            set 
            { 
                // False leaves the style as it is but still reassigns it, which fires the style
                // notifications and revalidates Value.
                InputStyle = value ? ValueInputStyle.DiscreteValues : InputStyle; 
                // Reassigning through the getter re-runs validation. A stored 0 is turned into 1
                // because of how the getter maps it.
                Value = Value;
            }
        }

        public String DiscreteValues
        {
            get { return String.Join(",", discreteValues); }
            set
            {
                Validation.ClearErrors(() => DiscreteValues);

                try
                {
                    // Null becomes an empty string, and blank entries are removed. If parsing
                    // throws a FormatException, the assignment is skipped and the old list
                    // survives.
                    discreteValues = (value ?? String.Empty).Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).Select(decimal.Parse).ToArray();
                    // Non-positive entries are reported but kept.
                    if (discreteValues.Any(v => v <= 0)) { Validation.AddError(() => DiscreteValues, ValidationMessageCode.InvalidProperty, "Filter values must be positive"); }
                    OnPropertyChanged("DiscreteValues");
                    // Checks whether the existing value is still one of the listed entries.
                    Value = Value;
                }
                catch (FormatException)
                {
                    // Only malformed text reaches this point. In that case, the list and its
                    // notification are left unchanged.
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
                InputStyle = value ? ValueInputStyle.Range : InputStyle; 
            }
        }

        public decimal MinValue
        {
            get { return minValue; }
            set
            {
                Validation.ClearErrors(() => MinValue);
                // A non-positive minimum is reported, yet it is still applied.
                if (value <= 0) { Validation.AddError(() => MinValue, ValidationMessageCode.PropertyOutOfValidRange, "The minimum value must be positive"); }

                minValue = value;
                OnPropertyChanged("MinValue");
                // Revalidates the value, so tightening a bound can make the current value invalid
                // without changing it.
                Value = Value;
            }
        }

        public decimal MaxValue
        {
            get { return maxValue; }
            set
            {
                Validation.ClearErrors(() => MaxValue);
                // Reported but still applied, in the same way as the minimum.
                if (value <= 0) { Validation.AddError(() => MaxValue, ValidationMessageCode.PropertyOutOfValidRange, "The maximum value must be positive"); }

                maxValue = value;
                OnPropertyChanged("MaxValue");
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
                // Zero is flagged and kept. The high-pass sibling substitutes 1 for it when
                // calculating, but nothing in this class divides by CalcN3.
                if (value == 0) { Validation.AddError(() => CalcN3, ValidationMessageCode.PropertyOutOfValidRange, "We can't divide by zero"); }

                calcN3 = value;
                OnPropertyChanged("CalcN3");
                OnPropertyChanged("DisplayValue");
                CalculateOutputs();
            }
        }

        public decimal Value
        {
            // Never yields 0. A stored 0 reads as 1, both here and in the saved XML.
            get { return value != 0 ? value : 1; }
            set
            {
                Validation.ClearErrors(() => Value);

                // In Calculated style, the argument is ignored and the stored value is left as it
                // was.
                if (IsCalculated) 
                {
                    OnPropertyChanged("DisplayValue");
                    return; 
                }

                // At most one error is added per assignment, checked in this order. The value is
                // kept even when it is invalid.
                if (IsDiscrete && !discreteValues.Contains(value)) { Validation.AddError(() => Value, ValidationMessageCode.PropertyOutOfValidRange, "Filter value must be in (" + String.Join(", ", discreteValues) + ")"); }
                else if (IsRange && value < minValue) { Validation.AddError(() => Value, ValidationMessageCode.PropertyOutOfValidRange, "Filter value must be >= " + minValue.ToString()); }
                else if (IsRange && value > maxValue) { Validation.AddError(() => Value, ValidationMessageCode.PropertyOutOfValidRange, "Filter value must be <= " + maxValue.ToString()); }
                else if (value == 0) { Validation.AddError(() => Value, ValidationMessageCode.PropertyOutOfValidRange, "We can't divide by zero"); }

                this.value = value;
                OnPropertyChanged("Value");
                OnPropertyChanged("DisplayValue");
                CalculateOutputs();
            }
        }

        public String DisplayValue
        {
            get 
            {
                // Shows the single value for Range or Discrete styles, and the N1 + N2/N3 parts
                // otherwise.
                if (IsRange || IsDiscrete) { return "<={0:0,000}".FormatCurrent(Value); }
                else { return "<= {0:0,000}+{1}/{2}".FormatCurrent(CalcN1, CalcN2, CalcN3); }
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
                // Style changes revalidate the value under the newly active rules.
                Value = Value;
            }
        }

        protected override void DoCalculateOutputs()
        {
            // When disabled, the output frequency is forced to 0 Hz and the tooltip is cleared.
            if (!IsEnabled)
            {
                outputSignalPort.ClockData.Frequency = 0;
                ToolTip = null;
                return;
            }

            // Copies the input port's data to the output port without any comparison against Value
            // or the formula, so the output follows the input whenever the block is enabled.
            outputSignalPort.CopyData(inputSignalPort);
            // The tooltip lists both frequencies under the allowable-range text.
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
                // Saved through the getter, so 0 is written as 1.
                info.SetAttributeValue("Value", Value);
            }
        }

        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // For backwards-compatibility reasons we will continue to look at IsDiscrete to determine input style.
                var valueInputStyle = info.Attribute("InputStyle");
                // An absent attribute leaves the current style. A value that cannot be parsed
                // becomes Range. Because the field is written directly, no notifications fire yet.
                if (valueInputStyle != null && !Enum.TryParse(valueInputStyle.Value, out inputStyle))
                {
                    inputStyle = ValueInputStyle.Range;
                }
                // A true IsDiscrete attribute forces the discrete style over whatever InputStyle
                // said. False keeps that style but still triggers a revalidation.
                IsDiscrete = info.AttributeValue("IsDiscrete", false);

                // The list, bounds and formula terms must be set before Value so that its
                // validation uses the loaded settings.
                DiscreteValues = info.AttributeValue("DiscreteValues", DiscreteValues);
                MinValue = info.AttributeValue("MinValue", MinValue);
                MaxValue = info.AttributeValue("MaxValue", MaxValue);
                CalcN1 = info.AttributeValue("CalcN1", CalcN1);
                CalcN2 = info.AttributeValue("CalcN2", CalcN2);
                CalcN3 = info.AttributeValue("CalcN3", CalcN3);
                // Loaded last. It is validated against everything restored above and triggers a
                // final recalculation unless the style is Calculated.
                Value = info.AttributeValue("Value", Value);
            }
        }
    }
}
