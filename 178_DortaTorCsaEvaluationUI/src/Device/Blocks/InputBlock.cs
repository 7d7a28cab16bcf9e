namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using DortaTor.Csa;
    using DortaTor.Csa.Evaluation.Devices;
    using DortaTor.Csa.Evaluation.Devices.Interfaces;
    using DortaTor.Csa.Evaluation.UI.Device.Blocks.Enumerations;
    using DortaTor.Csa.Evaluation.UI.Device.Editors;
    using DortaTor.Csa.Validation;
    using System.Xml.Linq;

    /// <summary>
    /// A device block that provides an input value to the system design being created by a user.
    /// </summary>
    public class InputBlock : Block, IInitializerBlock
    {
        /// <summary>
        /// Error key used so hex-range errors can be cleared without touching "Frequency Range"
        /// errors.
        /// </summary>
        private const string HexInputRangeName = "HexInputRange";

        private readonly BlockPort outputSignalPort;

        private decimal value;
        private TextFormat inputStyle;
        private int width = 16;
        private int decimalPlaces = 2;

        /// <summary>
        /// Initializes a new instance of the <see cref="InputBlock" /> class.
        /// </summary>
        public InputBlock()
        {
            this.DisplayName = "Input";
            this.outputSignalPort = this.AddPort("Output", BlockPortDirection.Output, 0.5, 0.5).AddDigitalData(true);
            this.DeviceParameterProperty = this.AddProperty("Device Parameter", decimal.Zero);
            // Forwards the parameter's Error changes so bindings on Value re-query the indexer
            // below.
            this.DeviceParameterProperty.PropertyChanged += this.DeviceParameterPropertyOnPropertyChanged;
            // Subscribes to its own notifications so EnforceFrequencyRange can be overruled after
            // any change.
            this.PropertyChanged += this.OnPropertyChanged;
        }

        /// <summary>
        /// Gets a string that provides the category that classifies the control.
        /// </summary>
        public override string BlockCategory
        {
            get { return "Common Blocks"; }
        }

        /// <summary>
        /// Gets a string that provides a description of the control.
        /// </summary>
        public override string Description
        {
            get { return "A block that gets and forwards a user input value"; }
        }

        /// <summary>
        /// Gets the preferred height of the block.
        /// </summary>
        public override double DefaultHeight
        {
            get { return (double)System.Windows.Application.Current.FindResource("inputOutputBlockHeight"); }
        }

        /// <summary>
        /// Gets the preferred width of the block.
        /// </summary>
        public override double DefaultWidth
        {
            get { return (double)System.Windows.Application.Current.FindResource("largeBlockWidth"); }
        }

        /// <summary>
        /// Gets the type of the editor to be used as the PropertiesEditor.
        /// </summary>
        public override Type PropertiesEditorType
        {
            get { return typeof(InputBlockPropertiesEditor); }
        }

        /// <summary>
        /// Gets the type of the editor to be used as the RuntimeEditor.
        /// </summary>
        public override Type RuntimeEditorType
        {
            get { return null; }
        }

        /// <summary>
        /// Gets or sets the value of this block.
        /// </summary>
        public decimal Value
        {
            get
            {
                return this.value;
            }

            set
            {
                // In Hex style the value is capped at 2^Width - 1 and the frequency range is not
                // checked. With Width 16, 70000 becomes 65535 and an error is recorded. Only the
                // upper bound is enforced, so negative values pass.
                if (this.inputStyle == TextFormat.Hex)
                {
                    decimal maxValue;
                    // The bound parameter receives the capped value, not the typed one.
                    this.value = this.ValidateHexRange(value, out maxValue) ? value : maxValue;
                    this.UpdateBinding(this.value);
                }
                else
                {
                    this.value = value;
                    this.UpdateBinding(this.value);
                    
                    this.ValidateFrequencyRange();
                }
                
                // Outputs are recalculated before the Value notification, so listeners see the
                // updated output frequency.
                this.CalculateOutputs();
                this.OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Gets or sets the bit width of the input style.
        /// </summary>
        public int Width
        {
            get
            {
                return this.width;
            }

            set
            {
                if (this.width != value)
                {
                    this.width = value;
                    this.OnPropertyChanged("Width");
                }
            }
        }

        /// <summary>
        /// Gets the device parameter property.
        /// </summary>
        public BlockProperty<decimal> DeviceParameterProperty { get; }

        /// <summary>
        /// Gets the list of allowable input styles.
        /// </summary>
        public IEnumerable<TextFormat> InputStyles
        {
            get
            {
                return System.Enum.GetValues(typeof(TextFormat)).Cast<TextFormat>();
            }
        }

        /// <summary>
        /// Gets or sets the input style.
        /// </summary>
        public TextFormat InputStyle
        {
            get
            {
                return this.inputStyle;
            }

            set
            {
                this.inputStyle = value;
                this.OnPropertyChanged("InputStyle");
            }
        }

        /// <summary>
        /// Gets or sets the number of decimal places.
        /// </summary>
        public int DecimalPlaces
        {
            get
            {
                return this.decimalPlaces;
            }

            set
            {
                this.decimalPlaces = value;
                this.OnPropertyChanged("DecimalPlaces");
            }
        }

        /// <inheritdoc />
        public override string Error
        {
            get
            {
                var error = base.Error;
                return this.PrependDeviceParameterPropertyError(error);
            }
        }

        /// <inheritdoc />
        public override string this[string columnName]
        {
            get
            {
                var error = base[columnName];
                if (columnName == "Value")
                {
                    return this.PrependDeviceParameterPropertyError(error);
                }
                return error;
            }
        }

        /// <inheritdoc />
        public void Initialize()
        {
            // After being linked, the value of the block should be zero. We need to set the value 
            // to a non-zero value to recalculate/initialize the rest of the blocks in the design.
            var appliedValue = this.Value;
            // Choosing 1 for zero and 0 otherwise guarantees the temporary value differs from the
            // one restored next.
            this.Value = this.Value == decimal.Zero ? 1 : 0;
            this.Value = appliedValue;
        }

        /// <summary>
        /// Provides the ability to calculate the outputs for this block instance.
        /// </summary>
        protected override void DoCalculateOutputs()
        {
            // The sign is dropped, so an input of -5 gives an output frequency of 5. Range
            // validation still compares the signed Value.
            this.outputSignalPort.ClockData.Frequency = Math.Abs(this.value);

            this.ToolTip = this.AllowableFrequencyRangeInfo.ConcatenateWithNewLines();
        }

        /// <summary>
        /// Validates this instance against the allowable frequency range.
        /// </summary>
        protected override void DoValidateFrequencyRange()
        {
            // Earlier frequency errors are cleared first, so fixing the value removes its message.
            // If MinFrequency exceeds MaxFrequency, both messages can appear at once.
            this.Validation.ClearErrors(
                this,
                "Frequency Range");
            if (this.EnforceFrequencyRange)
            {
                if (this.Value < this.MinFrequency)
                {
                    var minMessage = "Minimum frequency for part is " + this.MinFrequency.ToFrequencyString();

                    this.Validation.AddError(
                        this,
                        "Frequency Range",
                        ValidationMessageCode.Frequency,
                        minMessage);
                }

                if (this.Value > this.MaxFrequency)
                {
                    var maxMessage = "Maximum frequency for part is " + this.MaxFrequency.ToFrequencyString();

                    this.Validation.AddError(
                        this,
                        "Frequency Range",
                        ValidationMessageCode.Frequency,
                        maxMessage);
                }
            }
        }

        /// <inheritdoc />
        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                info.SetAttributeValue("Value", this.Value);
                info.SetAttributeValue("Width", this.Width);
                info.SetAttributeValue("DecimalPlaces", this.DecimalPlaces);
                info.SetAttributeValue("InputStyle", this.InputStyle);
            }
        }

        /// <inheritdoc />
        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // Value is restored before Width and InputStyle. Any hex cap applied during
                // loading therefore uses the width and style the block had before loading.
                this.Value = info.AttributeValue("Value", this.value);
                this.Width = info.AttributeValue("Width", this.width);
                this.DecimalPlaces = info.AttributeValue("DecimalPlaces", this.DecimalPlaces);

                var styleAttribute = info.Attribute("InputStyle");
                if (styleAttribute != null)
                {
                    // Writes the field directly, so no InputStyle notification is raised. On an
                    // unparsable value, TryParse sets the style to the enum's default.
                    Enum.TryParse(styleAttribute.Value, out this.inputStyle);
                }
            }
        }

        /// <inheritdoc />
        protected override void PropertyValueChanged(BlockProperty blockProperty)
        {
            // The inequality test stops the loop where setting Value pushes the same number back
            // into the bound parameter.
            if (Equals(blockProperty, this.DeviceParameterProperty) 
                && this.DeviceParameterProperty.HasBinding 
                && this.value != this.DeviceParameterProperty.Data)
            {
                this.Value = this.DeviceParameterProperty.Data;
            }

            base.PropertyValueChanged(blockProperty);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Frequency-range enforcement is only allowed in Custom style. In every other style it
            // is switched back off as soon as it changes.
            if (args.PropertyName == "EnforceFrequencyRange" && this.InputStyle != TextFormat.Custom)
            {
                this.EnforceFrequencyRange = false;
            }
        }

        private void DeviceParameterPropertyOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "Error")
            {
                this.OnPropertyChanged("Error");
                this.OnPropertyChanged("Value");
            }
        }

        private string PrependDeviceParameterPropertyError(string error)
        {
            if (!string.IsNullOrEmpty(this.DeviceParameterProperty.Error))
            {
                // The parameter error comes first. The CRLF separator is added only when the block
                // has its own error, so "A" and "B" give "A\r\nB" and "A" with an empty error
                // gives "A".
                error = this.DeviceParameterProperty.Error + (string.IsNullOrEmpty(error) ? string.Empty : "\r\n") + error;
            }

            return error;
        }

        private bool ValidateHexRange(decimal newValue, out decimal maxValue)
        {
            // Math.Pow is computed in double and then cast. For widths of 96 or more the result
            // exceeds decimal's range and the cast throws OverflowException.
            maxValue = (decimal)Math.Pow(2, this.Width) - decimal.One;

            this.Validation.ClearErrors(this, HexInputRangeName);

            if (newValue > maxValue)
            {
                var message = string.Format("Value inputted: {0} is greater then the max bit width: {1}, Value was coerced to {2}", newValue, this.width, maxValue);
                this.Validation.AddError(this, HexInputRangeName, ValidationMessageCode.General, message);

                return false;
            }

            return true;
        }

        private void UpdateBinding(decimal newValue)
        {
            // The parameter is only written while it is bound, so an unbound parameter keeps its
            // own data.
            if (this.DeviceParameterProperty.HasBinding)
            {
                this.DeviceParameterProperty.Data = newValue;
            }
        }
    }
}
