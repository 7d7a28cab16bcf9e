/*
 * Defines a design block that shows a lock-detect state as an LED-style indicator with a user
 * label and one of three brush colours. The constructor builds the colour choices from application
 * resources and starts on the active brush. The properties editor reads ColorOptions and sets
 * LedIndicatorColor, Label and IsInverted. This class adds no ports, and its DoCalculateOutputs is
 * empty. Saving stores the chosen colour as its position in the options list rather than as the
 * brush itself, and loading maps that position back, so the order of colorOptions is part of the
 * saved format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Effects;
using System.Xml.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    public class LockDetectBlock : Block
    {
        /// <summary>
        /// Boolean block property registered as "LockDetectProperty" with a starting value of
        /// false, and made available for binding through LockDetectProperty.
        /// </summary>
        private readonly BlockProperty<bool> lockDetectProperty;
        private string label = "LED Indicator";
        /// <summary>
        /// The brush currently shown; it must be one of the colorOptions brushes for serialization
        /// to find its index.
        /// </summary>
        private System.Windows.Media.RadialGradientBrush ledIndicatorColor;

        /// <summary>
        /// Each entry pairs a display name with a brush found by resource key; TryFindResource
        /// returns null rather than throwing when a key is missing, and the as cast also gives null
        /// for a resource of another type.
        /// </summary>
        private List<EnumerationElement<System.Windows.Media.RadialGradientBrush>> colorOptions;
        
        public LockDetectBlock()
        {
            this.DisplayName = "Lock Detect";
            this.lockDetectProperty = this.AddProperty<bool>("LockDetectProperty", false);

            this.colorOptions = new List<EnumerationElement<System.Windows.Media.RadialGradientBrush>>
            {
                new EnumerationElement<System.Windows.Media.RadialGradientBrush>(
                    "Active (Green)",
                    System.Windows.Application.Current.TryFindResource("LedActiveBrush")
                        as System.Windows.Media.RadialGradientBrush),
                new EnumerationElement<System.Windows.Media.RadialGradientBrush>(
                    "Error (Red)",
                    System.Windows.Application.Current.TryFindResource("LedErrorBrush")
                        as System.Windows.Media.RadialGradientBrush),
                new EnumerationElement<System.Windows.Media.RadialGradientBrush>(
                    "Warning (Orange)",
                    System.Windows.Application.Current.TryFindResource("LedWarningBrush")
                        as System.Windows.Media.RadialGradientBrush)
            };
            // Starts on the same resource key as the first option, "Active (Green)".
            this.ledIndicatorColor = System.Windows.Application.Current.TryFindResource("LedActiveBrush")
                as System.Windows.Media.RadialGradientBrush;
        }

        /// <summary>
        /// Gets a string that provides the category that classifies the control.
        /// </summary>
        public override string BlockCategory
        {
            get { return "LED Blocks"; }
        }

        /// <summary>
        /// Gets a string that provides a description of the control.
        /// </summary>
        public override string Description
        {
            get { return "A control that changes colour when activated to represent an LED Indicator."; }
        }

        /// <summary>
        /// Gets the preferred height of the block.
        /// </summary>
        public override double DefaultHeight
        {
            get { return (double)System.Windows.Application.Current.FindResource("smallBlockHeight"); }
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
            get { return typeof(LockDetectPropertiesEditor); }
        }

        /// <summary>
        /// Gets the type of the editor to be used as the RuntimeEditor.
        /// </summary>
        public override Type RuntimeEditorType
        {
            get { return null; }
        }

        public BlockProperty<bool> LockDetectProperty
        {
            get { return this.lockDetectProperty; }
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

        public IEnumerable<EnumerationElement<System.Windows.Media.RadialGradientBrush>> ColorOptions
        {
            // AsReadOnly wraps the list, so callers cannot add, remove or reorder the options that
            // saved indices point into.
            get { return this.colorOptions.AsReadOnly(); }
        }

        public System.Windows.Media.RadialGradientBrush LedIndicatorColor
        {
            get { return this.ledIndicatorColor; }
            // Any brush is accepted, including one that is not in ColorOptions; such a brush saves
            // as index -1 and is not restored on load.
            set
            {
                this.ledIndicatorColor = value;
                this.OnPropertyChanged("LedIndicatorColor");
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification, unlike Label and LedIndicatorColor;
        /// here it is only saved and loaded.
        /// </summary>
        public bool IsInverted { get; set; }

        protected override void DoCalculateOutputs()
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // IsInverted is written as an attribute holding its string form, while the label
                // goes into a child element.
                info.AddAttribute("IsInverted", this.IsInverted.ToString());
                info.Add(new XElement("Label", this.Label));
                XElement leCol = new XElement("LedIndicatorColor");
                // FindIndex compares with ==, which is reference equality for brushes, so only the
                // exact brush objects held in colorOptions match; any other brush gives -1.
                int col = colorOptions.FindIndex(
                    s => s.Value == this.LedIndicatorColor);
                leCol.SetAttributeValue("LedIndicatorColor", col);
                info.Add(leCol);
            }
        }

        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // A missing attribute keeps the current value.
                this.IsInverted = info.AttributeValue("IsInverted", this.IsInverted);
                var labelElement = info.Element("Label");
                // A missing Label element keeps the current label.
                this.Label = labelElement == null ? this.Label : labelElement.Value;

                var leCol = info.Element("LedIndicatorColor");
                if (leCol != null)
                {
                    // A missing attribute reads as 0, which selects the first option.
                    var col = leCol.AttributeValue("LedIndicatorColor", 0);
                    // An index outside the list, including the -1 saved for an unmatched brush,
                    // leaves the current colour unchanged.
                    if (col >= 0 && col < this.colorOptions.Count)
                    {
                        this.LedIndicatorColor = this.colorOptions[col].Value;
                    }
                }
            }
        }
    }
}
