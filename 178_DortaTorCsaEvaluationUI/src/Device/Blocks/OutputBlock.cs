using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Blocks.Enumerations;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using Application = System.Windows.Application;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    ///     Output block
    /// </summary>
    public class OutputBlock : Block
    {
        #region fields

        private int width = 16;

        private readonly BlockPort inputSignalPort;

        #endregion

        #region constructors

        /// <summary>
        ///     Constructor
        /// </summary>
        public OutputBlock()
        {
            this.DisplayName = "Output";

            // The port is placed at the centre of the block, 0.5 and 0.5.
            this.inputSignalPort = AddPort("Input", BlockPortDirection.Input, 0.5, 0.5).AddDigitalData(true);
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the category
        /// </summary>
        public override string BlockCategory
        {
            get { return "Common Blocks"; }
        }

        /// <summary>
        ///     Preview description
        /// </summary>
        public override string Description
        {
            get { return "An block that displays a port data value"; }
        }

        /// <summary>
        /// Default height
        /// </summary>
        public override double DefaultHeight
        {
            // Throws if the resource is missing or not a double, since the cast is unchecked.
            get { return (double)Application.Current.FindResource("inputOutputBlockHeight"); }
        }

        /// <summary>
        /// Default width
        /// </summary>
        public override double DefaultWidth
        {
            get { return (double)Application.Current.FindResource("largeBlockWidth"); }
        }

        /// <summary>
        /// Gets the properties editor type
        /// </summary>
        public override Type PropertiesEditorType
        {
            get { return typeof(OutputBlockPropertiesEditor); }
        }

        /// <summary>
        /// Gets the runtime editor type
        /// </summary>
        public override Type RuntimeEditorType
        {
            get { return null; }
        }

        private decimal value;

        /// <summary>
        ///     Calculated output signal value
        /// </summary>
        public decimal Value
        {
            get { return this.value; }
            private set
            {
                // The tooltip and change notification are only refreshed when the value actually
                // changes, so repeated equal calculations cause no UI updates.
                if (this.value != value)
                {
                    this.value = value;
                    // Builds the tooltip from the new value formatted as a frequency with two
                    // decimals, joined by new lines with the frequency range text.
                    ToolTip = AllowableFrequencyRangeInfo.ConcatenateWithNewLines(
                        "Output signal = {0}".FormatCurrent(Value.ToFrequencyString(2)));
                    OnPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        ///     Gets and sets the width of the block
        /// </summary>
        public int Width
        {
            get { return this.width; }
            set
            {
                if (this.width != value)
                {
                    this.width = value;
                    OnPropertyChanged("Width");
                }
            }
        }

        /// <summary>
        ///     Gets the list of output styles
        /// </summary>
        public IEnumerable<TextFormat> OutputStyles
        {
            get { return Enum.GetValues(typeof(TextFormat)).Cast<TextFormat>(); }
        }

        private TextFormat outputStyle;

        /// <summary>
        ///     Indicates the style that the output value will be displayed
        /// </summary>
        public TextFormat OutputStyle
        {
            get { return this.outputStyle; }
            set
            {
                this.outputStyle = value;
                OnPropertyChanged("OutputStyle");
            }
        }

        #endregion

        #region methods

        protected override void DoCalculateOutputs()
        {
            // A disabled block reports zero and clears the tooltip, and because the tooltip is
            // cleared after Value is set, a disabled block never keeps the tooltip the setter
            // builds.
            if (!IsEnabled)
            {
                Value = 0;
                ToolTip = null;
                return;
            }
            // Frequency can be negative; only its magnitude is shown, so the value is never below
            // zero.
            Value = Math.Abs(this.inputSignalPort.ClockData.Frequency);
        }


        /// <summary>
        /// Serializes information unique to the inherited class to the given XML element
        /// </summary>
        /// <param name="info">XML element to write the information to</param>
        protected override void SerializeBlockInformation(XElement info)
        {
            // Saved as the enum name text, which is what Enum.TryParse reads back during
            // deserialization.
            info.SetAttributeValue("OutputStyle", OutputStyle);
            info.SetAttributeValue("Width", Width);
        }

        /// <summary>
        /// Deserializes information unique to the inherited class to the given XML element
        /// </summary>
        /// <param name="info">XML element to read the information from</param>
        protected override void DeserializeBlockInformation(XElement info)
        {
            var outputStyleAttribute = info.Attribute("OutputStyle");
            if (outputStyleAttribute != null)
            {
                // Writes straight into the backing field, so no OutputStyle change notification is
                // raised; if the text does not parse, TryParse leaves the field at the enum's
                // default value rather than keeping its previous value.
                Enum.TryParse(outputStyleAttribute.Value, out this.outputStyle);
            }

            // The current width, 16 unless already changed, is the fallback when the attribute is
            // missing, so older saved files keep a usable width.
            Width = info.AttributeValue("Width", width);
        }

        #endregion
    }
}
