/*
 * Implements a gauge block that shows a decimal value on a gauge control and sorts it into one of
 * three bands: acceptable, warning or error. Values arrive through bindable block properties.
 * PropertyBindingChanged and PropertyValueChanged copy them into the matching setters and then
 * re-run validation. Binding the current value also takes the gauge's MaxValue and MinValue from
 * the RangeValidator on the bound device parameter. The user-defined limits are checked against
 * those bounds, and SetGaugeRangeVisualIndicator then sets the band flags that the editors
 * display. All settings are written to XML attributes and read back in an order that loads the
 * band limits before the current value.
 */
namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Xml.Linq;
    using DortaTor.Csa.Classes;
    using DortaTor.Csa.Evaluation.Devices;
    using DortaTor.Csa.Validation;
    using Editors;
    using Telerik.Windows.Controls.Gauge;

    /// <summary>
    /// Keeps two parallel representations of the current value, the four user-defined limits and
    /// the warning thresholds: a BlockProperty that can be bound, and a plain field behind a
    /// notifying setter. Each setter pushes its value back into the BlockProperty only while that
    /// property has a binding, so an unbound property keeps its stored data.
    /// </summary>
    public class GaugeBlock : Block
    {
        private readonly BlockProperty<decimal> currentValueBlockProperty;
        private readonly BlockProperty<decimal> imposedMaxValueBlockProperty;
        private readonly BlockProperty<decimal> imposedMinValueBlockProperty;
        private readonly BlockProperty<decimal> maxWarningThresholdBlockProperty;
        private readonly BlockProperty<decimal> minWarningThresholdBlockProperty;
        private decimal currentValue;
        private decimal imposedMaxValue;
        private decimal imposedMinValue;
        private decimal minWarningThreshold;
        private decimal maxWarningThreshold;
        /// <summary>
        /// Gauge tick spacing. Serialization keeps it when no TickIncrement attribute is present.
        /// </summary>
        private decimal tickIncrement = 10;
        private decimal maxValue;
        private decimal minValue;
        private bool isInAcceptableRange;
        private bool isInErrorRange;
        private bool isInWarningRange;
        private bool validationIsInvalid;
        private bool useRadialStyle;
        private int decimalPlaces;
        private double labelOffsetValue;
        private bool showBlockBorder = true;
        /// <summary>
        /// Star-sized measure built from labelOffsetValue. It starts at 0, matching the field's
        /// default.
        /// </summary>
        private GaugeMeasure labelOffset = new GaugeMeasure(0d, GridUnitType.Star);
        private string gaugeTitle = string.Empty;
        private string labelFormatString;
        /// <summary>
        /// Selectable label styles, each paired with a display name. The constructor fills the
        /// list, and the position of a style in it is what gets serialized.
        /// </summary>
        private List<EnumerationElement<Style>> labelOptions;
        private Style labelType;

        public GaugeBlock()
        {
            // Each bindable value is registered with a default of 0. Until the limits are
            // configured, every value therefore falls into the error band (see
            // SetGaugeRangeVisualIndicator).
            this.currentValueBlockProperty = this.AddProperty<decimal>("CurrentValueBlockProperty", 0);
            this.imposedMaxValueBlockProperty = this.AddProperty<decimal>("ImposedMaxValueBlockProperty", 0);
            this.imposedMinValueBlockProperty = this.AddProperty<decimal>("ImposedMinValueBlockProperty", 0);
            this.maxWarningThresholdBlockProperty = this.AddProperty<decimal>("MaxWarningThresholdBlockProperty", 0);
            this.minWarningThresholdBlockProperty = this.AddProperty<decimal>("MinWarningThresholdBlockProperty", 0);
            // MaxValue goes through its setter and raises a notification because the field starts
            // at 0. MinValue = 0 equals the field's default, so that setter returns early without
            // notifying.
            MaxValue = 100;
            MinValue = 0;
            this.labelOptions = new List<EnumerationElement<Style>>
            {
                new EnumerationElement<Style>("Block Label", Application.Current.TryFindResource("BlockLabelStyle") as Style),
                new EnumerationElement<Style>("Block Header", Application.Current.TryFindResource("BlockHeaderStyle") as Style),
                new EnumerationElement<Style>("Input/Output Label", Application.Current.TryFindResource("InputOutputLabelStyle") as Style)
            };

            // Drops every option whose style resource was not found. ToList materialises the lazy
            // Where first, so the list is not modified while it is being enumerated. Removing
            // entries shifts the indices of the options that follow.
            this.labelOptions.Where(lo => lo.Value is null).ToList().ForEach(lo => this.labelOptions.Remove(lo));

            // Defaults to the first style that resolved, or null when none of the three resources
            // exist.
            this.LabelType = this.labelOptions.Any() ? this.labelOptions.First().Value : null;
        }

        public override string BlockCategory => "Data Visualization Blocks";

        public override double DefaultHeight => 200;

        public override double DefaultWidth => 200;

        public override string Description => "A block to provide a gauge UI control to visually indicate data values or validated data against user defined thresholds.";

        public override Type PropertiesEditorType => typeof(GaugeBlockPropertiesEditor);
        public override Type RuntimeEditorType => typeof(GaugeBlockRuntimeEditor);
        public BlockProperty<decimal> CurrentValueBlockProperty => this.currentValueBlockProperty;
        public BlockProperty<decimal> ImposedMaxValueBlockProperty => this.imposedMaxValueBlockProperty;
        public BlockProperty<decimal> ImposedMinValueBlockProperty => this.imposedMinValueBlockProperty;
        public BlockProperty<decimal> MaxWarningThresholdBlockProperty => this.maxWarningThresholdBlockProperty;
        public BlockProperty<decimal> MinWarningThresholdBlockProperty => this.minWarningThresholdBlockProperty;

        public decimal CurrentValue
        {
            get => this.currentValue;
            set
            {
                // An unchanged value returns here, so the band flags are not recalculated and no
                // notification fires.
                if (this.currentValue == value)
                {
                    return;
                }

                this.currentValue = value;

                if (this.currentValueBlockProperty.HasBinding)
                {
                    this.currentValueBlockProperty.Data = value;
                }

                // Reclassifies the new value against the current warning thresholds and the
                // user-defined limits before notifying listeners.
                this.SetGaugeRangeVisualIndicator(value);
                this.OnPropertyChanged(nameof(this.CurrentValue));
            }
        }

        /// <summary>
        /// Upper bound of the gauge scale. SetMaxMinValues sets it from the bound parameter's range
        /// validator, and ValidateCustomGaugeBlockConfiguration checks ImposedMaxValue and
        /// CurrentValue against it.
        /// </summary>
        public decimal MaxValue
        {
            get => this.maxValue;
            set
            {
                if (this.maxValue == value)
                {
                    return;
                }

                this.maxValue = value;
                this.OnPropertyChanged(nameof(this.MaxValue));
            }
        }

        public decimal MinValue
        {
            get => this.minValue;
            set
            {
                if (this.minValue == value)
                {
                    return;
                }

                this.minValue = value;
                this.OnPropertyChanged(nameof(this.MinValue));
            }
        }

        /// <summary>
        /// User-defined upper limit of the warning band. A value at or above it is classified as an
        /// error. It must not exceed MaxValue.
        /// </summary>
        public decimal ImposedMaxValue
        {
            get => this.imposedMaxValue;
            set
            {
                if (this.imposedMaxValue == value)
                {
                    return;
                }

                this.imposedMaxValue = value;

                if (this.imposedMaxValueBlockProperty.HasBinding)
                {
                    this.imposedMaxValueBlockProperty.Data = value;
                }

                this.OnPropertyChanged(nameof(this.ImposedMaxValue));
            }
        }

        public decimal ImposedMinValue
        {
            get => this.imposedMinValue;
            set
            {
                if (this.imposedMinValue == value)
                {
                    return;
                }

                this.imposedMinValue = value;

                if (this.imposedMinValueBlockProperty.HasBinding)
                {
                    this.imposedMinValueBlockProperty.Data = value;
                }

                this.OnPropertyChanged(nameof(this.ImposedMinValue));
            }
        }

        /// <summary>
        /// Upper edge of the acceptable band. A value must be strictly below it to count as
        /// acceptable, and the threshold must not exceed ImposedMaxValue.
        /// </summary>
        public decimal MaxWarningThreshold
        {
            get => this.maxWarningThreshold;
            set
            {
                if (this.maxWarningThreshold == value)
                {
                    return;
                }

                this.maxWarningThreshold = value;

                if (this.maxWarningThresholdBlockProperty.HasBinding)
                {
                    this.maxWarningThresholdBlockProperty.Data = value;
                }

                this.OnPropertyChanged(nameof(this.MaxWarningThreshold));
            }
        }

        public decimal MinWarningThreshold
        {
            get => this.minWarningThreshold;
            set
            {
                if (this.minWarningThreshold == value)
                {
                    return;
                }

                this.minWarningThreshold = value;

                if (this.minWarningThresholdBlockProperty.HasBinding)
                {
                    this.minWarningThresholdBlockProperty.Data = value;
                }

                this.OnPropertyChanged(nameof(this.MinWarningThreshold));
            }
        }

        /// <summary>
        /// The three range flags and ValidationIsInvalid are written only by
        /// SetGaugeRangeVisualIndicator. That method keeps at most one of them true at a time.
        /// </summary>
        public bool IsInAcceptableRange
        {
            get => this.isInAcceptableRange;
            set
            {
                this.isInAcceptableRange = value;
                this.OnPropertyChanged(nameof(this.IsInAcceptableRange));
            }
        }

        public bool IsInErrorRange
        {
            get => this.isInErrorRange;
            set
            {
                this.isInErrorRange = value;
                this.OnPropertyChanged(nameof(this.IsInErrorRange));
            }
        }

        public bool IsInWarningRange
        {
            get => this.isInWarningRange;
            set
            {
                this.isInWarningRange = value;
                this.OnPropertyChanged(nameof(this.IsInWarningRange));
            }
        }

        public bool ValidationIsInvalid
        {
            get => this.validationIsInvalid;
            set
            {
                this.validationIsInvalid = value;
                this.OnPropertyChanged(nameof(this.ValidationIsInvalid));
            }
        }

        public decimal TickIncrement
        {
            get => this.tickIncrement;
            set
            {
                this.tickIncrement = value;
                this.OnPropertyChanged(nameof(this.TickIncrement));
            }
        }

        public bool UseRadialStyle
        {
            get => this.useRadialStyle;
            set
            {
                this.useRadialStyle = value;
                this.OnPropertyChanged(nameof(this.UseRadialStyle));
            }
        }

        public bool ShowBlockBorder
        {
            get => this.showBlockBorder;
            set
            {
                this.showBlockBorder = value;
                this.OnPropertyChanged(nameof(this.ShowBlockBorder));
            }
        }

        public string GaugeTitle
        {
            get => this.gaugeTitle;
            set
            {
                this.gaugeTitle = value;
                this.OnPropertyChanged(nameof(this.GaugeTitle));
            }
        }

        public IEnumerable<EnumerationElement<Style>> LabelOptions => this.labelOptions.AsReadOnly();

        public Style LabelType
        {
            get => this.labelType;
            set
            {
                this.labelType = value;
                this.OnPropertyChanged(nameof(this.LabelType));
            }
        }

        /// <summary>
        /// Rebuilds the numeric label format on every set. For example, 2 gives "{0:N2}", which
        /// formats 1234.5 as 1,234.50 under an invariant-style culture.
        /// </summary>
        public int DecimalPlaces
        {
            get => this.decimalPlaces;
            set
            {
                this.decimalPlaces = value;
                this.LabelFormatString = string.Format("{{0:N{0}}}", this.decimalPlaces);
                this.OnPropertyChanged(nameof(this.DecimalPlaces));
            }
        }

        public double LabelOffsetValue
        {
            get => this.labelOffsetValue;
            set
            {
                // A value outside [-1, 1] records a validation error and puts the gauge into the
                // invalid display state. The method then returns, so the old offset and
                // LabelOffset stay as they were.
                if (value < -1 || value > 1)
                {
                    this.Validation.AddError(() => this.LabelOffsetValue, ValidationMessageCode.Custom, "The gauge block only accepts values between -1 and 1 for the Label Offset!)");
                    this.SetGaugeRangeVisualIndicator(0, true);
                    return;
                }
                this.Validation.ClearErrors(() => this.LabelOffsetValue);

                this.labelOffsetValue = value;
                // The accepted value is applied as a star GaugeMeasure and the current value is
                // reclassified. The reclassification also clears any invalid state left by an
                // earlier rejected offset.
                this.LabelOffset = new GaugeMeasure(this.labelOffsetValue, GridUnitType.Star);
                this.SetGaugeRangeVisualIndicator(this.CurrentValue);
                this.OnPropertyChanged(nameof(this.LabelOffsetValue));
            }
        }

        public GaugeMeasure LabelOffset
        {
            get => this.labelOffset;
            set
            {
                this.labelOffset = value;
                this.OnPropertyChanged(nameof(this.LabelOffset));
            }
        }

        public string LabelFormatString
        {
            get => this.labelFormatString;
            set
            {
                this.labelFormatString = value;
                this.OnPropertyChanged(nameof(this.LabelFormatString));
            }
        }

        /// <summary>
        /// Writes all settings as attributes of the block's info element. The label style goes into
        /// a child LabelType element.
        /// </summary>
        protected override void SerializeBlockInformation(XElement info)
        {
            if (info == null)
            {
                return;
            }

            info.SetAttributeValue("GaugeTitle", this.GaugeTitle);
            info.SetAttributeValue("DecimalPlaces", this.DecimalPlaces);
            info.SetAttributeValue("LabelOffsetValue", this.LabelOffsetValue);

            XElement ls = new XElement("LabelType");
            // Stores the chosen style as its index in the filtered option list. If LabelType
            // matches no option, the Style attribute is left off and the child element is written
            // empty.
            EnumerationElement<Style> labelStyle = this.labelOptions.FirstOrDefault(s => s.Value == this.LabelType);
            if (!(labelStyle is null)) { ls.SetAttributeValue("Style", this.labelOptions.IndexOf(labelStyle)); };
            info.Add(ls);

            info.SetAttributeValue("UseRadialStyle", this.UseRadialStyle);
            info.SetAttributeValue("ShowBlockBorder", this.ShowBlockBorder);
            info.SetAttributeValue("TickIncrement", this.TickIncrement);

            info.SetAttributeValue("CurrentValue", this.CurrentValue);
            info.SetAttributeValue("MaxValue", this.MaxValue);
            info.SetAttributeValue("MinValue", this.MinValue);
            info.SetAttributeValue("ImposedMaxValue", this.ImposedMaxValue);
            info.SetAttributeValue("ImposedMinValue", this.ImposedMinValue);
            info.SetAttributeValue("MaxWarningThreshold", this.MaxWarningThreshold);
            info.SetAttributeValue("MinWarningThreshold", this.MinWarningThreshold);
        }

        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info == null)
            {
                return;
            }

            // A missing Style attribute reads as 0, which selects the first option. An index
            // outside the current option list is ignored, so LabelType keeps its constructor
            // default.
            XElement ls = info.Element("LabelType");
            if (ls != null)
            {
                int ix = ls.AttributeValue<int>("Style", 0);
                if (ix >= 0 && ix < this.labelOptions.Count)
                {
                    this.LabelType = this.labelOptions[ix].Value;
                }
            }

            // Each attribute falls back to the field's current value when it is absent, so a
            // partial element changes only the settings it contains.
            this.TickIncrement = info.AttributeValue("TickIncrement", this.tickIncrement);
            this.UseRadialStyle = info.AttributeValue("UseRadialStyle", this.useRadialStyle);
            this.ShowBlockBorder = info.AttributeValue("ShowBlockBorder", this.showBlockBorder);

            // Gauge bounds, thresholds and user-defined limits are loaded before CurrentValue.
            // When CurrentValue changes, its setter then classifies it against the loaded limits
            // rather than the defaults.
            this.MaxValue = info.AttributeValue("MaxValue", this.maxValue);
            this.MinValue = info.AttributeValue("MinValue", this.minValue);
            this.MaxWarningThreshold = info.AttributeValue("MaxWarningThreshold", this.maxWarningThreshold);
            this.MinWarningThreshold = info.AttributeValue("MinWarningThreshold", this.minWarningThreshold);
            this.ImposedMaxValue = info.AttributeValue("ImposedMaxValue", this.imposedMaxValue);
            this.ImposedMinValue = info.AttributeValue("ImposedMinValue", this.imposedMinValue);
            this.CurrentValue = info.AttributeValue("CurrentValue", this.currentValue);

            this.GaugeTitle = info.AttributeValue("GaugeTitle", this.gaugeTitle);
            this.DecimalPlaces = info.AttributeValue("DecimalPlaces", this.decimalPlaces);
            // If the stored offset lies outside [-1, 1], the setter rejects it. The next line then
            // rebuilds LabelOffset from whatever LabelOffsetValue still holds.
            this.LabelOffsetValue = info.AttributeValue("LabelOffsetValue", this.labelOffsetValue);
            this.LabelOffset = new GaugeMeasure(this.LabelOffsetValue, GridUnitType.Star);
        }

        /// <summary>
        /// Runs when a property's binding changes. For the current value it copies the bound data
        /// and then refreshes the gauge bounds from the parameter's validator. Every call,
        /// whichever property changed, re-runs the custom limit checks before the base class
        /// handles the change.
        /// </summary>
        protected override void PropertyBindingChanged(BlockProperty blockProperty)
        {
            if (Equals(blockProperty, this.currentValueBlockProperty))
            {
                this.CurrentValue = this.currentValueBlockProperty.Data;
                this.SetMaxMinValues();
            }

            this.CheckUserDefinedPropertyBindingChanged(blockProperty);

            base.PropertyBindingChanged(blockProperty);
        }

        protected override void PropertyValueChanged(BlockProperty blockProperty)
        {
            // The current value is copied only while bound. A value change on an unbound
            // current-value property does not alter CurrentValue here.
            if (Equals(blockProperty, this.currentValueBlockProperty) && this.currentValueBlockProperty.HasBinding)
            {
                this.CurrentValue = this.currentValueBlockProperty.Data;
            }

            // Called for every property. Even changes to properties this block does not map still
            // trigger full validation.
            this.CheckUserDefinedPropertyBindingChanged(blockProperty);

            base.PropertyValueChanged(blockProperty);
        }

        /// <summary>
        /// Uses the Min and Max of the bound device parameter's RangeValidator&lt;decimal&gt; as
        /// the gauge scale. Old errors on both bounds are cleared first, so rebinding to a
        /// parameter that has such a validator removes stale messages.
        /// </summary>
        private void SetMaxMinValues()
        {
            var rangeValidator = this.currentValueBlockProperty.BindToDeviceParameter.Validator as RangeValidator<decimal>;
            this.Validation.ClearErrors(() => this.MaxValue);
            this.Validation.ClearErrors(() => this.MinValue);
            // When the validator is missing or of another type, the "as" cast yields null. Both
            // bounds then get errors and keep their previous values.
            if (rangeValidator == null)
            {
                this.Validation.AddError(() => this.MaxValue, ValidationMessageCode.Custom, "The gauge block requires a max value. Add a RangeValidator to the bound parameter.");
                this.Validation.AddError(() => this.MinValue, ValidationMessageCode.Custom, "The gauge block requires a min value. Add a RangeValidator to the bound parameter.");
                return;
            }
            this.MaxValue = rangeValidator.Max;
            this.MinValue = rangeValidator.Min;
        }

        /// <summary>
        /// Enforces MinValue &lt;= ImposedMinValue &lt;= MinWarningThreshold and
        /// MaxWarningThreshold &lt;= ImposedMaxValue &lt;= MaxValue, and checks that CurrentValue
        /// lies within [MinValue, MaxValue]. Every rule is evaluated, so each failing field gets
        /// its own error instead of stopping at the first. For example, with MaxValue 100 and
        /// ImposedMaxValue 120, only ImposedMaxValue is flagged, but the gauge still enters the
        /// invalid state.
        /// </summary>
        private void ValidateCustomGaugeBlockConfiguration()
        {
            var hasError = false;
            this.Validation.ClearErrors(() => this.ImposedMaxValue);
            if(this.ImposedMaxValue > this.MaxValue) 
            {
                this.Validation.AddError(() => this.ImposedMaxValue, ValidationMessageCode.Custom, "Custom max value cannot greater than the gauge block actual max value!");
                hasError = true;
            }

            this.Validation.ClearErrors(() => this.ImposedMinValue);
            if (this.ImposedMinValue < this.MinValue)
            {
                this.Validation.AddError(() => this.ImposedMinValue, ValidationMessageCode.Custom, "Custom min value cannot be less than the gauge block actual min value!");
                hasError = true;
            }

            this.Validation.ClearErrors(() => this.MaxWarningThreshold);
            if (this.MaxWarningThreshold > this.ImposedMaxValue)
            {
                this.Validation.AddError(() => this.MaxWarningThreshold, ValidationMessageCode.Custom, "The warning threshold for custom max value > custom max value!");
                hasError = true;
            }

            this.Validation.ClearErrors(() => this.MinWarningThreshold);
            if (this.MinWarningThreshold < this.ImposedMinValue)
            {
                this.Validation.AddError(() => this.MinWarningThreshold, ValidationMessageCode.Custom, "The warning threshold for custom min value < custom min value!");
                hasError = true;
            }

            // Check the current value against the max / min
            this.Validation.ClearErrors(() => this.CurrentValue);
            if (this.CurrentValue > this.MaxValue)
            {
                this.Validation.AddError(() => this.CurrentValue, ValidationMessageCode.Custom, $"Current value {this.CurrentValue} is greater than max value {this.MaxValue}!");
                hasError = true;
            }
            if (this.CurrentValue < this.MinValue)
            {
                this.Validation.AddError(() => this.CurrentValue, ValidationMessageCode.Custom, $"Current value {this.CurrentValue} is Less than min value {this.MinValue}!");
                hasError = true;
            }

            // Any failed rule switches to the invalid display. The value 0 passed here is not
            // classified, because the invalid branch returns before any comparison.
            if (hasError) 
            {
                this.SetGaugeRangeVisualIndicator(0, hasError);
                return;
            }           

            this.SetGaugeRangeVisualIndicator(this.CurrentValue, hasError);
        }

        /// <summary>
        /// Works in three steps: invalid state first, then the acceptable band, with error and
        /// warning decided after that. Example with thresholds 20/80 and limits 10/90: 50 is
        /// acceptable, 85 is a warning, and 95 or 10 is an error. A value exactly at 80 is not
        /// strictly inside the thresholds, so it becomes a warning.
        /// </summary>
        private void SetGaugeRangeVisualIndicator(decimal value, bool hasValidationErrors = false)
        {          
            this.ValidationIsInvalid = hasValidationErrors;
            if (this.ValidationIsInvalid) 
            {
                this.IsInAcceptableRange = false;
                this.IsInErrorRange = false;
                this.IsInWarningRange = false;
                return;
            }

            // Both comparisons are strict. With the thresholds both at their default of 0, no
            // value can be acceptable.
            if (value > this.MinWarningThreshold && value < this.MaxWarningThreshold)
            {
                this.IsInAcceptableRange = true;
                this.IsInErrorRange = false;
                this.IsInWarningRange = false;
                return;
            }

            // Inclusive limits. With both limits at 0, every value satisfies one side, so all
            // values are classified as errors.
            if (value >= this.ImposedMaxValue || value <= this.ImposedMinValue)
            {
                this.IsInAcceptableRange = false;
                this.IsInErrorRange = true;
                this.IsInWarningRange = false;
                return;
            }

            // Whatever is left lies outside the acceptable band but strictly between the
            // user-defined limits, which makes it the warning band.
            this.IsInAcceptableRange = false;
            this.IsInErrorRange = false;
            this.IsInWarningRange = true;
        }

        /// <summary>
        /// At most one of the four limit properties matches and has its data copied into the
        /// corresponding setter. The configuration is revalidated whether or not a match was found.
        /// </summary>
        private void CheckUserDefinedPropertyBindingChanged(BlockProperty blockProperty)
        {
            if (Equals(blockProperty, this.imposedMaxValueBlockProperty))
            {
                this.ImposedMaxValue = this.imposedMaxValueBlockProperty.Data;
            }
            else if (Equals(blockProperty, this.imposedMinValueBlockProperty))
            {
                this.ImposedMinValue = this.imposedMinValueBlockProperty.Data;
            }
            else if (Equals(blockProperty, this.maxWarningThresholdBlockProperty))
            {
                this.MaxWarningThreshold = this.maxWarningThresholdBlockProperty.Data;
            }
            else if (Equals(blockProperty, this.minWarningThresholdBlockProperty))
            {
                this.MinWarningThreshold = this.minWarningThresholdBlockProperty.Data;
            }
            this.ValidateCustomGaugeBlockConfiguration();
        }

        /// <summary>
        /// Handles property-changed events. Only "Error" changes are forwarded, and they are
        /// re-raised as both Error and Value notifications so that bound UI refreshes the error
        /// display and the shown value together.
        /// </summary>
        private void DeviceParameterPropertyOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName != "Error")
            {
                return;
            }

            this.OnPropertyChanged("Error");
            this.OnPropertyChanged("Value");
        }
    }
}
