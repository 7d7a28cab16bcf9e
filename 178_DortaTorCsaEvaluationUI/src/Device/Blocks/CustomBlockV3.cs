using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// Custom block with custom label settings.
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Evaluation.UI.Device.Blocks.CustomBlockV2" />
    public class CustomBlockV3 : CustomBlockV2
    {
        /// <summary>
        /// "Text" remains the label when loaded data has no Label attribute, because loading falls
        /// back to the current value.
        /// </summary>
        private string label = "Text";
        private Style labelType;
        private List<EnumerationElement<Style>> labelOptions;
        private bool isMarkup;
        private bool disableToggleOnClick;

        public CustomBlockV3()
        {
            // The position in this list is the index saved for LabelType. Reordering or inserting
            // entries changes how existing saved blocks load.
            this.labelOptions = new List<EnumerationElement<Style>>()
            {
                new EnumerationElement<Style>("Block Label", Application.Current.TryFindResource("BlockLabelStyle") as Style),
                new EnumerationElement<Style>("Block Header", Application.Current.TryFindResource("BlockHeaderStyle") as Style),
                new EnumerationElement<Style>("Input/Output Label", Application.Current.TryFindResource("InputOutputLabelStyle") as Style)
            };

            // Should never happen but if a style does not exist, remove the option
            this.labelOptions.Where(lo => lo.Value == null).ToList().ForEach(lo => this.labelOptions.Remove(lo));

            // The first available style is the default. It is null when none of the styles could
            // be found.
            this.LabelType = this.labelOptions.Any() ? this.labelOptions.First().Value : null;
        }

        /// <summary>
        /// Gets the block category.
        /// </summary>
        public override string BlockCategory => "Common Blocks"; 

        /// <summary>
        /// Gets the type of editor used to modify properties.
        /// </summary>
        /// <value>
        /// The type of the properties editor.
        /// </value>
        public override Type PropertiesEditorType
        {
            get
            {
                return typeof(CustomBlockV3PropertyEditor);
            }
        }

        /// <summary>
        /// Gets the label options.
        /// </summary>
        /// <value>
        /// The label options.
        /// </value>
        public IEnumerable<EnumerationElement<Style>> LabelOptions
        {
            get
            {
                return this.labelOptions.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets or sets the label type.
        /// </summary>
        /// <value>
        /// The label type.
        /// </value>
        public Style LabelType
        {
            get { return this.labelType; }
            set
            {
                if (this.labelType != value)
                {
                    this.labelType = value;
                    this.OnPropertyChanged(nameof(this.LabelType));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the label is markup.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the label is markup; otherwise, <c>false</c>.
        /// </value>
        public bool IsMarkup
        {
            get { return this.isMarkup; }
            set
            {
                if (this.isMarkup != value)
                {
                    this.isMarkup = value;
                    this.OnPropertyChanged(nameof(this.IsMarkup));
                }
            }
        }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        public string Label
        {
            get { return this.label; }
            set
            {
                if (this.label != value)
                {
                    this.label = value;
                    this.OnPropertyChanged(nameof(this.Label));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to disable toggling on one click (enable / disable).
        /// </summary>
        /// <value>
        ///   <c>true</c> if toggle on single click is disabled; otherwise, <c>false</c>.
        /// </value>
        public bool DisableToggleOnClick
        {
            get { return this.disableToggleOnClick; }
            set
            {
                if (this.disableToggleOnClick != value)
                {
                    this.disableToggleOnClick = value;
                    this.OnPropertyChanged(nameof(this.DisableToggleOnClick));
                }
            }
        }

        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                base.SerializeBlockInformation(info);

                info.SetAttributeValue(nameof(this.Label), this.Label);

                var ltElement = new XElement(nameof(this.LabelType));
                var lt = this.labelOptions.FirstOrDefault(s => s.Value == this.LabelType);
                if (lt != null)
                {
                    // The index refers to the list after missing styles were removed. A style not
                    // in the list writes no Style attribute, and such an element loads as index 0.
                    ltElement.SetAttributeValue("Style", this.labelOptions.IndexOf(lt));
                }
                info.Add(ltElement);

                info.SetAttributeValue(nameof(this.IsMarkup), this.IsMarkup);

                info.SetAttributeValue(nameof(this.DisableToggleOnClick), this.DisableToggleOnClick);
            }
        }

        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                base.DeserializeBlockInformation(info);

                // The current label is the fallback, unlike the two flags below, which reset to
                // false when absent.
                this.Label = info.AttributeValue(nameof(this.Label), this.Label);

                var ltElement = info.Element(nameof(this.LabelType));
                if (ltElement != null)
                {
                    // A missing Style attribute selects the first option. An out-of-range index
                    // leaves the current style unchanged.
                    var ltk = ltElement.AttributeValue("Style", 0);
                    if (ltk >= 0 && ltk < this.labelOptions.Count)
                    {
                        this.LabelType = this.labelOptions[ltk].Value;
                    }
                }

                this.IsMarkup = info.AttributeValue(nameof(this.IsMarkup), false);

                this.DisableToggleOnClick = info.AttributeValue(nameof(this.DisableToggleOnClick), false);
            }
        }

        /// <summary>
        /// Handles the click event for the block.
        /// </summary>
        protected override void HandleDefaultClick()
        {
            // Default is to do default block behavior
            if (this.DisableToggleOnClick)
            {
                // All base click handling is skipped, not just the enable toggle.
                return;
            }

            base.HandleDefaultClick();
        }
    }
}
