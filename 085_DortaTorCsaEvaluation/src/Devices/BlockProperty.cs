using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Devices
{
    /// <summary>
    /// A property of a block that holds its own value or, bound, the value of a device parameter (of a
    /// page of it). The id of the bound parameter is kept, so that the binding is restored when the
    /// block is loaded or gets another device.
    /// </summary>
    public abstract class BlockProperty : ViewModelBase, IDeviceParameterBinding, IDeviceParameterProvider
    {
        /// <summary>The name of the entry of <see cref="AvailableDeviceParameters"/> that unbinds the property.</summary>
        public const string NoneParameterName = "-none-";

        private static readonly IDeviceParameter NoneParameter = new VirtualParameter<bool>(NoneParameterName, string.Empty, true, DortaTor.Csa.UI.Widgets.None);

        private IDeviceParameter boundParameter;
        private IDeviceParameter hookedParameter;
        private string boundParameterId;
        private int pageIndex;
        private Func<KeyValuePair<string, IDeviceParameter>, bool> availableParametersFilter;

        protected BlockProperty(Block block, string name)
        {
            block.AssertNotNull(nameof(block));
            this.Block = block;
            this.Name = name;
            block.RegisterProperty(this);
        }

        /// <summary>
        /// Raised when the property is bound to another parameter (or unbound); the args hold the new parameter.
        /// </summary>
        public event EventHandler<EventArgs<IDeviceParameter>> BindToChanged;

        public Block Block { get; }

        public string Name { get; }

        /// <summary>
        /// Gets the type of the property's value.
        /// </summary>
        public abstract Type DataType { get; }

        public IDeviceParameter BindToDeviceParameter
        {
            get => this.boundParameter;
            set
            {
                if (ReferenceEquals(value, NoneParameter))
                {
                    value = null;
                }

                this.boundParameterId = value?.UniqueId;
                this.SetBinding(value);
            }
        }

        /// <summary>
        /// Gets or sets the unique id of the bound parameter; it stays while the device lacks the parameter.
        /// </summary>
        public string BindToDeviceParameterId
        {
            get => this.boundParameterId;
            set => this.SetPropertyValue(ref this.boundParameterId, value);
        }

        public int BindToDeviceParameterPageIndex
        {
            get => this.pageIndex;
            set
            {
                if (this.SetPropertyValue(ref this.pageIndex, value))
                {
                    this.Rehook();
                    this.ProcessPropertyBinding();
                }
            }
        }

        public bool HasBinding => this.boundParameter != null;

        public bool HasEnumerationBinding => this.boundParameter?.Validator is IEnumValidator;

        /// <summary>
        /// Gets the parameters the property can be bound to: a "-none-" entry that unbinds it, then the
        /// parameters of the block's device that pass <see cref="AvailableParametersFilter"/>.
        /// </summary>
        public IEnumerable<KeyValuePair<string, IDeviceParameter>> AvailableDeviceParameters
        {
            get
            {
                var none = new KeyValuePair<string, IDeviceParameter>(NoneParameter.UniqueId, NoneParameter);
                var parameters = this.Block.PropertyManager?.AvailableDeviceParameters ?? Enumerable.Empty<KeyValuePair<string, IDeviceParameter>>();
                var all = new[] { none }.Concat(parameters);
                return this.availableParametersFilter == null ? all : all.Where(this.availableParametersFilter).ToList();
            }
        }

        public Func<KeyValuePair<string, IDeviceParameter>, bool> AvailableParametersFilter
        {
            get => this.availableParametersFilter;
            set
            {
                this.availableParametersFilter = value;
                this.OnPropertyChanged(nameof(this.AvailableDeviceParameters));
            }
        }

        /// <summary>
        /// Gets the bound parameter, or the page of it that the property names.
        /// </summary>
        protected IDeviceParameter BoundParameter =>
            this.boundParameter is IPagedDeviceParameter paged && paged.Wrappers != null ? paged.Wrappers[this.pageIndex] : this.boundParameter;

        /// <summary>
        /// Binds the property to a parameter of a device that has been found by the stored id; a missing
        /// parameter (null) leaves the property unbound but keeps the id.
        /// </summary>
        public void UpdateBindToDeviceParameter(IDevice device, IDeviceParameter parameter)
        {
            if (parameter != null)
            {
                this.boundParameterId = parameter.UniqueId;
            }

            this.SetBinding(parameter);
        }

        /// <summary>
        /// Writes the property (binding and own value) to an element of the block's information.
        /// </summary>
        public virtual XElement Serialize()
        {
            var element = new XElement("Property", new XAttribute("Name", this.Name ?? string.Empty));
            if (!string.IsNullOrEmpty(this.boundParameterId))
            {
                element.SetAttributeValue("ParamId", this.boundParameterId);
                element.SetAttributeValue("PageIndex", this.pageIndex);
            }

            return element;
        }

        /// <summary>
        /// Reads what <see cref="Serialize"/> wrote; the binding itself is restored once the device is known.
        /// </summary>
        public virtual void Deserialize(XElement element)
        {
            if (element != null)
            {
                this.BindToDeviceParameterId = element.AttributeValue<string>("ParamId", null);
                this.pageIndex = element.AttributeValue("PageIndex", 0);
            }
        }

        internal void RefreshAvailableDeviceParameters()
        {
            this.OnPropertyChanged(nameof(this.AvailableDeviceParameters));
        }

        /// <summary>
        /// Called after the binding or the page changed: tells the block, which recalculates.
        /// </summary>
        protected virtual void ProcessPropertyBinding()
        {
            this.OnPropertyChanged("Data");
            this.OnPropertyChanged("ExtendedData");
            this.Block.OnPropertyBindingChanged(this);
        }

        /// <summary>
        /// Called when the value changed, whether bound or not.
        /// </summary>
        protected virtual void OnDataChanged()
        {
            this.OnPropertyChanged("Data");
            this.OnPropertyChanged("ExtendedData");
            this.Block.OnPropertyValueChanged(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Unhook();
            }

            base.Dispose(disposing);
        }

        private void SetBinding(IDeviceParameter value)
        {
            if (ReferenceEquals(this.boundParameter, value))
            {
                return;
            }

            this.boundParameter = value;
            this.Rehook();
            this.OnPropertyChanged(nameof(this.BindToDeviceParameter));
            this.OnPropertyChanged(nameof(this.BindToDeviceParameterId));
            this.OnPropertyChanged(nameof(this.HasBinding));
            this.OnPropertyChanged(nameof(this.HasEnumerationBinding));
            new EventArgs<IDeviceParameter>(value).Raise(this, ref this.BindToChanged);
            this.ProcessPropertyBinding();
        }

        private void Rehook()
        {
            this.Unhook();
            this.hookedParameter = this.BoundParameter;
            if (this.hookedParameter != null)
            {
                this.hookedParameter.DataChanged += this.BoundParameterOnDataChanged;
            }
        }

        private void Unhook()
        {
            if (this.hookedParameter != null)
            {
                this.hookedParameter.DataChanged -= this.BoundParameterOnDataChanged;
                this.hookedParameter = null;
            }
        }

        private void BoundParameterOnDataChanged(object sender, DeviceDataChangedEventArgs e)
        {
            this.OnDataChanged();
        }

        /// <summary>
        /// Converts a value to the type of a property or parameter; what cannot be converted gives the default.
        /// </summary>
        protected static object ConvertValue(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value ?? (type.IsValueType ? Activator.CreateInstance(type) : null);
            }

            try
            {
                if (type.IsEnum)
                {
                    return value is string text ? Enum.Parse(type, text, true) : Enum.ToObject(type, value);
                }

                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
        }
    }

    /// <summary>
    /// A block property of a given type.
    /// </summary>
    public class BlockProperty<T> : BlockProperty, IDeviceParameterBinding<T>
    {
        private readonly List<EnumerationElementLookup<T>> extendedValues = new List<EnumerationElementLookup<T>>();
        private readonly Dictionary<string, XElement> savedLookups = new Dictionary<string, XElement>();
        private T value;

        public BlockProperty(Block block, string name)
            : base(block, name)
        {
        }

        /// <summary>
        /// Creates a property with a first value; the block is not told, as it is still being built.
        /// </summary>
        public BlockProperty(Block block, string name, T initialValue)
            : base(block, name)
        {
            this.value = initialValue;
        }

        /// <summary>
        /// Raised when the lookup value or the enabled state of an enumeration value changes.
        /// </summary>
        public event EventHandler<EventArgs<EnumerationElementLookup<T>>> LookupValueChanged;

        public override Type DataType => typeof(T);

        /// <summary>
        /// Gets or sets the value: the bound parameter's data, or the property's own value when unbound.
        /// </summary>
        public T Data
        {
            get
            {
                var parameter = this.BoundParameter;
                if (parameter == null)
                {
                    return this.value;
                }

                return parameter is IDeviceParameter<T> typed ? typed.Data : (T)ConvertValue(parameter.Data, typeof(T));
            }
            set
            {
                var parameter = this.BoundParameter;
                if (parameter is IDeviceParameter<T> typed)
                {
                    typed.Data = value;
                }
                else if (parameter != null)
                {
                    var dataProperty = typeof(IDeviceParameter<>).MakeGenericType(parameter.DataType).GetProperty("Data");
                    dataProperty.SetValue(parameter, ConvertValue(value, parameter.DataType));
                }
                else if (!Equals(this.value, value))
                {
                    this.value = value;
                    this.OnDataChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value as the block uses it: for an enumeration binding, the lookup value of
        /// the parameter's value; otherwise the value itself.
        /// </summary>
        public T ExtendedData
        {
            get
            {
                var data = this.Data;
                if (this.HasEnumerationBinding)
                {
                    var element = this.extendedValues.FirstOrDefault(x => Equals(x.Value, data));
                    return element != null ? element.LookupValue : data;
                }

                return data;
            }
            set
            {
                if (this.HasEnumerationBinding)
                {
                    // A lookup value that no enumeration value has leaves the value as it is.
                    var element = this.extendedValues.FirstOrDefault(x => Equals(x.LookupValue, value));
                    if (element != null)
                    {
                        this.Data = element.Value;
                    }
                }
                else
                {
                    this.Data = value;
                }
            }
        }

        /// <summary>
        /// Gets the values of the bound enumeration parameter, each with its lookup value.
        /// </summary>
        public IEnumerable<EnumerationElementLookup<T>> ExtendedValues => this.extendedValues.AsReadOnly();

        public IEnumerable<EnumerationElementLookup<T>> EnabledExtendedValues => this.extendedValues.Where(x => x.Enabled).ToList().AsReadOnly();

        public override XElement Serialize()
        {
            var element = base.Serialize();
            element.SetAttributeValue("Value", ToText(this.value));
            foreach (var lookup in this.extendedValues)
            {
                element.Add(new XElement(
                    "Lookup",
                    new XAttribute("Name", lookup.DisplayName ?? string.Empty),
                    new XAttribute("Value", ToText(lookup.LookupValue)),
                    new XAttribute("Enabled", lookup.Enabled)));
            }

            return element;
        }

        public override void Deserialize(XElement element)
        {
            base.Deserialize(element);
            if (element == null)
            {
                return;
            }

            var text = element.Attribute("Value");
            if (text != null && !this.HasBinding)
            {
                this.Data = (T)ConvertValue(text.Value, typeof(T));
            }

            this.savedLookups.Clear();
            foreach (var lookup in element.Elements("Lookup"))
            {
                this.savedLookups[lookup.AttributeValue("Name", string.Empty)] = lookup;
            }

            this.ApplySavedLookups();
        }

        protected override void ProcessPropertyBinding()
        {
            this.BuildExtendedValues();
            base.ProcessPropertyBinding();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ClearExtendedValues();
            }

            base.Dispose(disposing);
        }

        private static string ToText(object data) => Convert.ToString(data, CultureInfo.InvariantCulture) ?? string.Empty;

        private void BuildExtendedValues()
        {
            this.ClearExtendedValues();
            if (this.BindToDeviceParameter?.Validator is IEnumValidator enumValidator)
            {
                foreach (var element in enumValidator.Elements)
                {
                    var data = (T)ConvertValue(element.Value, typeof(T));
                    var lookup = new EnumerationElementLookup<T>(element.Key, data) { LookupValue = data };
                    lookup.LookupValueChanged += this.OnLookupValueChanged;
                    this.extendedValues.Add(lookup);
                }

                this.ApplySavedLookups();
            }

            this.OnPropertyChanged(nameof(this.ExtendedValues));
            this.OnPropertyChanged(nameof(this.EnabledExtendedValues));
        }

        private void ApplySavedLookups()
        {
            foreach (var lookup in this.extendedValues)
            {
                if (lookup.DisplayName != null && this.savedLookups.TryGetValue(lookup.DisplayName, out var saved))
                {
                    lookup.LookupValue = (T)ConvertValue(saved.AttributeValue("Value", string.Empty), typeof(T));
                    lookup.Enabled = saved.AttributeValue("Enabled", true);
                }
            }
        }

        private void ClearExtendedValues()
        {
            this.extendedValues.ForEach(x => x.LookupValueChanged -= this.OnLookupValueChanged);
            this.extendedValues.Clear();
        }

        private void OnLookupValueChanged(object sender, EventArgs<T> e)
        {
            new EventArgs<EnumerationElementLookup<T>>((EnumerationElementLookup<T>)sender).Raise(this, ref this.LookupValueChanged);
            this.OnPropertyChanged(nameof(this.EnabledExtendedValues));
            this.OnPropertyChanged(nameof(this.ExtendedData));
        }
    }
}
