using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Xml.Linq;

using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// Allows running a custom device sequence.
    /// </summary>
    public class RunSequenceBlock : Block
    {
        /// <summary>
        /// This is null until a sequence resolves, or after a lookup fails.
        /// </summary>
        private DeviceSequenceTransaction deviceSequenceTransaction;

        private string buttonStyleKey;

        private string sequenceName = string.Empty;

        private string label = "Run";


        /// <summary>
        /// Initializes a new instance of the <see cref="RunSequenceBlock"/> class.
        /// </summary>
        public RunSequenceBlock()
        {
            this.DisplayName = "Run Device Sequence Block";
            this.EnforceFrequencyRange = false;
            // The value is set through the property so a change notification is raised. "Default"
            // matches the fallback used when loading.
            this.ButtonStyleKey = "Default";
        }

        /// <summary>
        /// Gets the block category.
        /// </summary>
        /// <value>The block category.</value>
        public override string BlockCategory
        {
            get { return "Sequence Blocks"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public override string Description
        {
            get { return "Allows execution of a custom device sequence"; }
        }

        /// <summary>
        /// Gets the default height.
        /// </summary>
        /// <value>The default height.</value>
        public override double DefaultHeight
        {
            get { return (double)Application.Current.FindResource("smallBlockHeight"); }
        }

        /// <summary>
        /// Gets the default width.
        /// </summary>
        /// <value>The default width.</value>
        public override double DefaultWidth
        {
            get { return (double)Application.Current.FindResource("largeBlockWidth"); }
        }

        /// <summary>
        /// Gets the properties editor type.
        /// </summary>
        /// <value>The properties editor type.</value>
        public override Type PropertiesEditorType
        {
            get { return typeof(RunSequencePropertiesEditor); }
        }

        /// <summary>
        /// Gets the runtime editor type.
        /// </summary>
        /// <value>The runtime editor type.</value>
        public override Type RuntimeEditorType
        {
            get { return null; }
        }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>The label.</value>
        public string Label
        {
            get
            {
                return this.label;
            }

            set
            {
                // Notifications are raised only on an actual change. This keeps reassigning the
                // same value from triggering another resolve.
                if (this.label != value)
                {
                    this.label = value;
                    this.OnPropertyChanged("Label");
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the sequence.
        /// </summary>
        /// <value>The name of the sequence.</value>
        public string SequenceName
        {
            get
            {
                return this.sequenceName;
            }

            set
            {
                if (this.sequenceName != value)
                {
                    this.sequenceName = value;
                    this.OnPropertyChanged("SequenceName");
                }
            }
        }

        /// <summary>
        /// Gets the device sequence transaction.
        /// </summary>
        /// <value>The device sequence transaction.</value>
        public DeviceSequenceTransaction DeviceSequenceTransaction
        {
            // While the field is null, every read tries to resolve again. Each attempt also resets
            // the SequenceName errors, so a failing name is re-checked on each access.
            get
            {
                if (this.deviceSequenceTransaction == null)
                {
                    this.ResolveSequence();
                }

                return this.deviceSequenceTransaction;
            }
        }

        /// <summary>
        /// Gets or sets the button style key.
        /// </summary>
        /// <value>The button style key.</value>
        public string ButtonStyleKey
        {
            get
            {
                return this.buttonStyleKey;
            }

            set
            {
                if (this.buttonStyleKey != value)
                {
                    this.buttonStyleKey = value;
                    this.OnPropertyChanged("ButtonStyleKey");
                }
            }
        }

        /// <summary>
        /// Does the calculate outputs.
        /// </summary>
        protected override void DoCalculateOutputs()
        {
        }

        /// <summary>
        /// Serializes block information.
        /// </summary>
        /// <param name="info">The information.</param>
        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // The attribute names "Sequence" and "ButtonStyleKey" must match those read in
                // DeserializeBlockInformation.
                info.SetAttributeValue("Sequence", this.SequenceName);
                info.SetAttributeValue("ButtonStyleKey", this.ButtonStyleKey);
                info.Add(new XElement("Label", this.Label));
            }
        }

        /// <summary>
        /// Deserializes block information.
        /// </summary>
        /// <param name="info">The information.</param>
        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                this.Label = info.Descendants("Label").FirstOrDefault().Value;
                this.SequenceName = info.AttributeValue("Sequence", string.Empty);
                // A missing attribute falls back to "Default", the same value the constructor
                // sets.
                this.ButtonStyleKey = info.AttributeValue("ButtonStyleKey", "Default");
            }
        }

        /// <summary>
        /// Occurs when a property changes.
        /// </summary>
        /// <param name="propertyName">Name of the property that has changed.</param>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Outside edit mode, changes do not resolve eagerly. Resolution then waits for the
            // next read of DeviceSequenceTransaction.
            if (this.IsInEditMode)
            {
                if (propertyName == "Device" || propertyName == "SequenceName")
                {
                    this.ResolveSequence();
                }
            }
        }

        /// <summary>
        /// Resolves the sequence.
        /// </summary>
        private void ResolveSequence()
        {
            // The cached transaction is dropped first, so one from a previous device or name is
            // never kept after a failed lookup.
            this.deviceSequenceTransaction = null;

            this.Validation.ClearErrors(() => this.SequenceName);

            if (this.Device == null)
            {
                this.Validation.AddError(
                    () => this.SequenceName,
                    ValidationMessageCode.NoDevice,
                    "Device has not been resolved.");
            }
            else if (string.IsNullOrEmpty(this.SequenceName))
            {
                this.Validation.AddError(
                    () => this.SequenceName,
                    ValidationMessageCode.NoDevice,
                    "Device sequence has not been specified.");
            }
            else if (!this.Device.Sequences.TryGetSequence(this.SequenceName, out this.deviceSequenceTransaction))
            {
                this.Validation.AddError(
                    () => this.SequenceName,
                    ValidationMessageCode.NonMatchingDevice,
                    "Device sequence {0} is not valid for the device.".FormatInvariant(this.SequenceName));
            }
        }
    }
}
