/*
 * Defines a pass-through block that forwards its input frequency to its output unchanged. It also
 * holds an offset property for editors to bind, and a label with a locator marker drawn above or
 * below. LocatorIndex drives the two visibility properties: "0" shows the upper marker and "1"
 * shows the lower one. The tooltip offers a click to enable or disable only when runtime editing
 * is allowed. Label and LocatorIndex are saved and reloaded, and reloading the index applies the
 * marker visibilities again through the same setter.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using DortaTor.Csa;



namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    public sealed class OffsetBlock : EnableStateOnClickBlockBase
    {
        private readonly BlockPort inputSignalPort;
        private readonly BlockPort outputSignalPort;
        /// <summary>
        /// Decimal block property starting at zero, made available to editors through
        /// OffsetProperty.
        /// </summary>
        private readonly BlockProperty<decimal> offsetProperty;
        /// <summary>
        /// Stored as a string; only the exact values "0" and "1" change the marker visibilities.
        /// </summary>
        private string locatorIndex = "0";
        /// <summary>
        /// Starts as Visibility.Visible, the enum's zero value, which together with the hidden
        /// lower marker matches the starting index "0".
        /// </summary>
        private Visibility locatorAboveVisibility;
        private Visibility locatorBelowVisibility = Visibility.Hidden;
        private string label = "Q";

        public OffsetBlock()
        {
            this.DisplayName = "Offset";
            this.offsetProperty = this.AddProperty<decimal>("OffsetProperty", decimal.Zero);
            this.inputSignalPort = this.AddPort("Input1", BlockPortDirection.Input, 0, (double)0.5).AddDigitalData(true);
            this.outputSignalPort = this.AddPort("Output", BlockPortDirection.Output, 1, (double)0.5).AddDigitalData(true);
        }

        /// <summary>
        /// Gets a string that provides the category that classifies the control.
        /// </summary>
        public override string BlockCategory
        {
            get { return "Signal Processing Components"; }
        }

        /// <summary>
        /// Gets a string that provides a description of the control.
        /// </summary>
        public override string Description
        {
            get { return "Applies an offset to a signal"; }
        }

        /// <summary>
        /// Gets the preferred height of the block.
        /// </summary>
        public override double DefaultHeight
        {
            get { return 95; }
        }

        /// <summary>
        /// Gets the preferred width of the block.
        /// </summary>
        public override double DefaultWidth
        {
            get { return (double)Application.Current.FindResource("smallBlockWidth"); }
        }

        /// <summary>
        /// Gets the type of the editor to be used as the PropertiesEditor.
        /// </summary>
        public override Type PropertiesEditorType
        {
            get { return typeof(OffsetPropertiesEditor); }
        }

        /// <summary>
        /// Gets the type of the editor to be used as the RuntimeEditor.
        /// </summary>
        public override Type RuntimeEditorType
        {
            get { return null; }
        }

        public BlockPort InputSignalPort
        {
            get { return this.inputSignalPort; }
        }

        public BlockPort OutputSignalPort
        {
            get { return this.outputSignalPort; }
        }

        /// <summary>
        /// Gets and sets the locator index for view
        /// </summary>
        public string LocatorIndex
        {
            get
            {
                return this.locatorIndex;
            }
            set
            {
                this.locatorIndex = value;
                // The index change is announced first; then LocatorIndexChanged updates the two
                // visibilities, each raising its own change notification.
                this.OnPropertyChanged("LocatorIndex");
                this.LocatorIndexChanged();
            }
        }

        public Visibility LocatorAboveVisibility
        {
            get
            {
                return this.locatorAboveVisibility;
            }
            set
            {
                this.locatorAboveVisibility = value;
                this.OnPropertyChanged("LocatorAboveVisibility");
            }
        }

        public Visibility LocatorBelowVisibility
        {
            get
            {
                return this.locatorBelowVisibility;
            }
            set
            {
                this.locatorBelowVisibility = value;
                this.OnPropertyChanged("LocatorBelowVisibility");
            }
        }

        public string Label
        {
            get { return this.label; }
            set
            {
                this.label = value;
                this.OnPropertyChanged("Label");
            }
        }

        public BlockProperty<decimal> OffsetProperty
        {
            get
            {
                return this.offsetProperty;
            }
        }

        protected override void DoCalculateOutputs()
        {
            // The tooltip is null whenever runtime editing is not allowed.
            this.ToolTip = !this.AllowRuntimeEditing ? null : "Click" + " to enable/disable";
            // The output copies the input frequency unchanged.
            outputSignalPort.ClockData.Frequency = inputSignalPort.ClockData.Frequency;
        }

        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // The label is saved as a child element and the locator index as an attribute.
                info.Add(new XElement("Label", this.Label));
                info.SetAttributeValue("LocatorIndex", this.LocatorIndex);
            }
        }

        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // Descendants searches at every depth and the first Label in document order wins;
                // First throws InvalidOperationException when no Label element exists, so saved
                // info must contain one.
                this.Label = info.Descendants("Label").First().Value;
                // A missing attribute keeps the current index, but the setter still runs and
                // applies the visibilities again.
                this.LocatorIndex = info.AttributeValue("LocatorIndex", this.LocatorIndex);
            }
        }

        private void LocatorIndexChanged()
        {
            // Any string other than "0" or "1" leaves both visibilities as they were.
            if (this.locatorIndex == "0")
            {
                this.LocatorAboveVisibility = Visibility.Visible;
                this.LocatorBelowVisibility = Visibility.Hidden;
            }
            else if (this.locatorIndex == "1")
            {
                this.LocatorAboveVisibility = Visibility.Hidden;
                this.LocatorBelowVisibility = Visibility.Visible;
            }
        }
    }
}
