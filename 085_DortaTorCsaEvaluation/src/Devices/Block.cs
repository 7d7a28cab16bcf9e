using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Events;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Devices
{
    /// <summary>
    /// A block of a device diagram: it belongs to a device, has ports that nets join, and properties that can be
    /// bound to device parameters. Derived blocks calculate their outputs from their properties and inputs.
    /// </summary>
    public abstract class Block : ViewModelBase
    {
        /// <summary>The validation name under which frequency range errors are kept.</summary>
        public const string FrequencyRangeName = "Frequency Range";

        /// <summary>The size a block that reports no default size gets on a diagram.</summary>
        public const double StandardBlockWidth = 100, StandardBlockHeight = 60;

        private readonly ObservableCollection<BlockPort> ports = new ObservableCollection<BlockPort>();
        private readonly List<BlockProperty> properties = new List<BlockProperty>();
        private string id = Guid.NewGuid().ToString();
        private string displayName;
        private string toolTip;
        private bool isInEditMode;
        private bool allowRuntimeEditing;
        private bool enforceFrequencyRange = true;
        private decimal minFrequency;
        private decimal maxFrequency = decimal.MaxValue;
        private IDevice device;
        private EventMediator mediator;
        private BlockPropertyManager propertyManager;
        private string customEditorId;
        private object background;
        private object foreground;
        private object shadow;
        private double defaultWidth;
        private double defaultHeight;

        protected Block()
        {
            this.EnabledProperty = new EnableBlockProperty(this, nameof(this.EnabledProperty));
            this.EnabledProperty.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(EnableBlockProperty.IsEnabled))
                {
                    this.OnPropertyChanged(nameof(this.IsEnabled));
                }
            };
        }

        /// <summary>
        /// Gets or sets the action the diagram gives a block so that it can resize its shape: functions of
        /// the current width and height give the new width and height (null keeps it).
        /// </summary>
        public Action<Func<double, double, double>, Func<double, double, double>> RequestResizeAction { get; set; }

        public string Id
        {
            get => this.id;
            set => this.SetPropertyValue(ref this.id, value);
        }

        public string DisplayName
        {
            get => this.displayName;
            set => this.SetPropertyValue(ref this.displayName, value);
        }

        /// <summary>
        /// Gets the category under which the block is listed in the block gallery.
        /// </summary>
        public virtual string BlockCategory => string.Empty;

        public virtual string Description => string.Empty;

        public virtual double DefaultWidth => this.defaultWidth;

        public virtual double DefaultHeight => this.defaultHeight;

        /// <summary>
        /// Gets the type of the view that edits the block's properties at design time.
        /// </summary>
        public virtual Type PropertiesEditorType => null;

        /// <summary>
        /// Gets the type of the view that opens when the block is clicked at run time.
        /// </summary>
        public virtual Type RuntimeEditorType => null;

        /// <summary>
        /// Gets the key of the data template that draws the block.
        /// </summary>
        public virtual string TemplateKey => this.GetType().Name;

        public ObservableCollection<BlockPort> Ports => this.ports;

        public IEnumerable<BlockProperty> Properties => this.properties;

        /// <summary>
        /// Gets the property that enables the block; bound, it follows a device parameter.
        /// </summary>
        public EnableBlockProperty EnabledProperty { get; }

        public bool IsEnabled
        {
            get => this.EnabledProperty.IsEnabled;
            set => this.EnabledProperty.IsEnabled = value;
        }

        public string ToolTip
        {
            get => this.toolTip;
            set => this.SetPropertyValue(ref this.toolTip, value);
        }

        public bool IsInEditMode
        {
            get => this.isInEditMode;
            set => this.SetPropertyValue(ref this.isInEditMode, value);
        }

        /// <summary>
        /// Gets or sets whether the user can act on the block (click, edit) at run time.
        /// </summary>
        public bool AllowRuntimeEditing
        {
            get => this.allowRuntimeEditing;
            set => this.SetPropertyValue(ref this.allowRuntimeEditing, value);
        }

        /// <summary>
        /// Gets or sets whether the block is shown in the block gallery rather than on a diagram.
        /// </summary>
        public bool IsGalleryBlock { get; set; }

        public bool EnforceFrequencyRange
        {
            get => this.enforceFrequencyRange;
            set
            {
                if (this.SetPropertyValue(ref this.enforceFrequencyRange, value))
                {
                    this.OnPropertyChanged(nameof(this.AllowableFrequencyRangeInfo));
                    this.ValidateFrequencyRange();
                }
            }
        }

        public decimal MinFrequency
        {
            get => this.minFrequency;
            set
            {
                if (this.SetPropertyValue(ref this.minFrequency, value))
                {
                    this.OnPropertyChanged(nameof(this.AllowableFrequencyRangeInfo));
                    this.ValidateFrequencyRange();
                }
            }
        }

        public decimal MaxFrequency
        {
            get => this.maxFrequency;
            set
            {
                if (this.SetPropertyValue(ref this.maxFrequency, value))
                {
                    this.OnPropertyChanged(nameof(this.AllowableFrequencyRangeInfo));
                    this.ValidateFrequencyRange();
                }
            }
        }

        /// <summary>
        /// Gets the line of the tool tip that tells the allowed frequency range; null when the range is not
        /// enforced or not set.
        /// </summary>
        public string AllowableFrequencyRangeInfo =>
            this.enforceFrequencyRange && (this.minFrequency != decimal.Zero || this.maxFrequency != decimal.MaxValue)
                ? "Allowable frequency range = {0} to {1}".FormatCurrent(this.minFrequency.ToFrequencyString(2), this.maxFrequency.ToFrequencyString(2))
                : null;

        /// <summary>
        /// Gets or sets the device whose parameters the block's properties bind to.
        /// </summary>
        public IDevice Device
        {
            get => this.device;
            set
            {
                if (this.SetPropertyValue(ref this.device, value))
                {
                    this.OnDeviceChanged();
                    this.OnPropertyChanged(nameof(this.AvailableWizards));
                }
            }
        }

        public EventMediator Mediator
        {
            get => this.mediator;
            set => this.SetPropertyValue(ref this.mediator, value);
        }

        /// <summary>
        /// Gets or sets the manager that offers the device's parameters to the block's properties.
        /// </summary>
        public BlockPropertyManager PropertyManager
        {
            get => this.propertyManager;
            set => this.SetPropertyValue(ref this.propertyManager, value);
        }

        /// <summary>
        /// Gets or sets what holds the block on a diagram (its shape).
        /// </summary>
        public object Parent { get; set; }

        /// <summary>
        /// Gets or sets the id of the device wizard that edits the block at run time.
        /// </summary>
        public string CustomEditorId
        {
            get => this.customEditorId;
            set
            {
                if (this.SetPropertyValue(ref this.customEditorId, value))
                {
                    this.OnPropertyChanged(nameof(this.HasCustomEditor));
                }
            }
        }

        public bool HasCustomEditor => !string.IsNullOrEmpty(this.customEditorId);

        /// <summary>
        /// Gets the wizards of the block's device, one of which can be its custom editor.
        /// </summary>
        public IEnumerable<Wizard.Wizard> AvailableWizards =>
            (IEnumerable<Wizard.Wizard>)this.device?.Wizards ?? Enumerable.Empty<Wizard.Wizard>();

        /// <summary>Gets or sets the brush that fills the block (set by its shape).</summary>
        public object Background
        {
            get => this.background;
            set => this.SetPropertyValue(ref this.background, value);
        }

        /// <summary>Gets or sets the brush of the block's text and lines (set by its shape).</summary>
        public object Foreground
        {
            get => this.foreground;
            set => this.SetPropertyValue(ref this.foreground, value);
        }

        /// <summary>Gets or sets the brush of the block's shadow (set by its shape).</summary>
        public object Shadow
        {
            get => this.shadow;
            set => this.SetPropertyValue(ref this.shadow, value);
        }

        /// <summary>
        /// Gives a block that reports no default size the standard size of a diagram block.
        /// </summary>
        public static void SetDeviceDiagramShape(Block block)
        {
            block.AssertNotNull(nameof(block));
            block.defaultWidth = StandardBlockWidth;
            block.defaultHeight = StandardBlockHeight;
        }

        public BlockPort AddPort(string name, BlockPortDirection direction)
        {
            return this.AddPort(new BlockPort(this, name, direction));
        }

        public BlockPort AddPort(string name, BlockPortDirection direction, double x)
        {
            return this.AddPort(name, direction, new BlockPortLocation(x, 0.5));
        }

        public BlockPort AddPort(string name, BlockPortDirection direction, double x, double y)
        {
            return this.AddPort(name, direction, new BlockPortLocation(x, y));
        }

        public BlockPort AddPort(string name, BlockPortDirection direction, BlockPortLocation location)
        {
            return this.AddPort(new BlockPort(this, name, direction, location));
        }

        public BlockPort AddPort(BlockPort port)
        {
            port.AssertNotNull(nameof(port));
            this.ports.Add(port);
            return port;
        }

        public void RemovePort(BlockPort port)
        {
            if (port != null)
            {
                port.Net?.RemovePort(port);
                this.ports.Remove(port);
                port.Dispose();
            }
        }

        public BlockProperty<T> AddProperty<T>(string name, T initialValue)
        {
            return new BlockProperty<T>(this, name, initialValue);
        }

        public void RemoveProperty(BlockProperty property)
        {
            if (property != null && this.properties.Remove(property))
            {
                this.propertyManager?.DeregisterProperty(this, property);
                property.Dispose();
            }
        }

        /// <summary>
        /// Recalculates the block's outputs and checks its frequency range; called when an input or a property changes.
        /// </summary>
        public virtual void CalculateOutputs()
        {
            this.DoCalculateOutputs();
            this.ValidateFrequencyRange();
        }

        /// <summary>
        /// Checks the block's frequencies against its allowed range, when the range is enforced.
        /// </summary>
        public void ValidateFrequencyRange()
        {
            if (this.enforceFrequencyRange)
            {
                this.DoValidateFrequencyRange();
            }
            else
            {
                this.Validation.ClearErrors(this, FrequencyRangeName);
            }

            this.OnPropertyChanged(nameof(this.Error));
        }

        /// <summary>
        /// Asks the diagram to resize the block's shape.
        /// </summary>
        public void RequestResize(Func<double, double, double> widthFunction, Func<double, double, double> heightFunction)
        {
            this.RequestResizeAction?.Invoke(widthFunction, heightFunction);
        }

        /// <summary>
        /// Writes the block's information: id, name, settings, properties and what the block adds.
        /// </summary>
        public XElement Serialize()
        {
            var info = new XElement("BlockInfo");
            info.SetAttributeValue(nameof(this.Id), this.id);
            info.SetAttributeValue(nameof(this.DisplayName), this.displayName);
            info.SetAttributeValue(nameof(this.AllowRuntimeEditing), this.allowRuntimeEditing);
            info.SetAttributeValue(nameof(this.EnforceFrequencyRange), this.enforceFrequencyRange);
            info.SetAttributeValue(nameof(this.MinFrequency), this.minFrequency);
            info.SetAttributeValue(nameof(this.MaxFrequency), this.maxFrequency);
            info.SetAttributeValue(nameof(this.CustomEditorId), this.customEditorId);
            info.SetAttributeValue(nameof(EnableBlockProperty.IsPropertyInverted), this.EnabledProperty.IsPropertyInverted);
            info.Add(new XElement("Properties", this.properties.Select(p => p.Serialize())));
            this.SerializeBlockInformation(info);
            return info;
        }

        /// <summary>
        /// Reads what <see cref="Serialize"/> wrote.
        /// </summary>
        public void Deserialize(XElement info)
        {
            if (info == null)
            {
                return;
            }

            this.Id = info.AttributeValue(nameof(this.Id), this.id);
            this.DisplayName = info.AttributeValue(nameof(this.DisplayName), this.displayName);
            this.AllowRuntimeEditing = info.AttributeValue(nameof(this.AllowRuntimeEditing), this.allowRuntimeEditing);
            this.EnforceFrequencyRange = info.AttributeValue(nameof(this.EnforceFrequencyRange), this.enforceFrequencyRange);
            this.MinFrequency = info.AttributeValue(nameof(this.MinFrequency), this.minFrequency);
            this.MaxFrequency = info.AttributeValue(nameof(this.MaxFrequency), this.maxFrequency);
            this.CustomEditorId = info.AttributeValue(nameof(this.CustomEditorId), this.customEditorId);
            this.EnabledProperty.IsPropertyInverted = info.AttributeValue(nameof(EnableBlockProperty.IsPropertyInverted), false);
            this.DeserializeProperties(info.Element("Properties"));
            this.DeserializeBlockInformation(info);
            this.DeserializeProperties(info.Element("Properties"));
        }

        internal void RegisterProperty(BlockProperty property)
        {
            this.properties.Add(property);
        }

        internal void OnPropertyValueChanged(BlockProperty property)
        {
            this.PropertyValueChanged(property);
            this.CalculateOutputs();
        }

        internal void OnPropertyBindingChanged(BlockProperty property)
        {
            this.PropertyBindingChanged(property);
            this.CalculateOutputs();
        }

        protected virtual void DoCalculateOutputs()
        {
        }

        /// <summary>
        /// Checks the clock frequency at each input against the allowed range.
        /// </summary>
        protected virtual void DoValidateFrequencyRange()
        {
            this.Validation.ClearErrors(this, FrequencyRangeName);
            foreach (var port in this.ports.Where(p => p.IsInput && p.HasData<ClockData>()))
            {
                var frequency = port.ClockData.Frequency;
                if (frequency < this.minFrequency)
                {
                    this.Validation.AddError(this, FrequencyRangeName, ValidationMessageCode.ValueOutOfRange, "Minimum frequency for part is " + this.minFrequency.ToFrequencyString());
                }

                if (frequency > this.maxFrequency)
                {
                    this.Validation.AddError(this, FrequencyRangeName, ValidationMessageCode.ValueOutOfRange, "Maximum frequency for part is " + this.maxFrequency.ToFrequencyString());
                }
            }
        }

        /// <summary>
        /// Writes what the block adds to its information.
        /// </summary>
        protected virtual void SerializeBlockInformation(XElement info)
        {
        }

        /// <summary>
        /// Reads what <see cref="SerializeBlockInformation"/> wrote.
        /// </summary>
        protected virtual void DeserializeBlockInformation(XElement info)
        {
        }

        protected virtual void PropertyValueChanged(BlockProperty blockProperty)
        {
        }

        protected virtual void PropertyBindingChanged(BlockProperty blockProperty)
        {
        }

        protected virtual void OnDeviceChanged()
        {
            this.propertyManager?.SetDevice(this.device);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var port in this.ports.ToList())
                {
                    this.RemovePort(port);
                }

                this.properties.ToList().ForEach(p => p.Dispose());
                this.RequestResizeAction = null;
                this.Parent = null;
            }

            base.Dispose(disposing);
        }

        private void DeserializeProperties(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // Properties that the block adds while it reads its own information (table columns...) are
            // found on the second pass.
            foreach (var property in element.Elements("Property"))
            {
                var name = property.AttributeValue("Name", string.Empty);
                this.properties.FirstOrDefault(p => p.Name == name)?.Deserialize(property);
            }
        }
    }
}
