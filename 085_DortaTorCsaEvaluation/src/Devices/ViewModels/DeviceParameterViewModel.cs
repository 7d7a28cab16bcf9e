using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Events;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Validation.ViewModels;

namespace DortaTor.Csa.Evaluation.Devices.ViewModels
{
    /// <summary>
    /// What a view shows of one device parameter: its value (read now or deferred), its state and its validation
    /// messages. View models of the same parameter can be linked so that they show one value.
    /// </summary>
    public abstract class DeviceParameterViewModel : ViewModelBase
    {
        private readonly List<DeviceParameterViewModel> linked = new List<DeviceParameterViewModel>();
        private bool deferredRead;
        private bool deferredWrite;

        protected DeviceParameterViewModel(IObjectNode parent, IDeviceParameter parameter, EventMediator mediator)
        {
            this.ParentNode = parent;
            this.Parameter = parameter;
            this.Mediator = mediator;
            if (parameter != null)
            {
                parameter.DataChanged += this.ParameterOnDataChanged;
            }
        }

        private UI.Widgets? parameterWidgetOverride;
        private int? decimalPlaces;
        private Prefixes? parameterPrefixOverride;
        private Units? parameterUnitsOverride;
        private ValidationViewModel validator;

        public event EventHandler ParameterValueChanged;

        public IObjectNode ParentNode { get; }

        /// <summary>
        /// Gets the device the parameter belongs to, when its parent is a device.
        /// </summary>
        public Interfaces.IDevice ParentDevice => this.ParentNode as Interfaces.IDevice;

        public IDeviceParameter Parameter { get; }

        public EventMediator Mediator { get; }

        public IEnumerable<DeviceParameterViewModel> Linked => this.linked.ToList();

        public virtual string ParameterName => this.Parameter?.Name ?? string.Empty;

        public string ParameterDescription => this.Parameter?.Description ?? string.Empty;

        /// <summary>
        /// Gets whether the parameter holds a value not yet written to the device.
        /// </summary>
        public bool IsDirty => this.Parameter?.IsDirty ?? false;

        /// <summary>
        /// Gets or sets whether the parameter is read-only: its own access, unless a wizard controller locks or unlocks
        /// it (e.g. while another setting fixes its value).
        /// </summary>
        public bool ParameterIsReadOnly
        {
            get => this.parameterIsReadOnly ?? this.Parameter?.IsReadOnly ?? true;
            set
            {
                this.parameterIsReadOnly = value;
                this.OnPropertyChanged(nameof(this.ParameterIsReadOnly));
            }
        }

        private bool? parameterIsReadOnly;

        /// <summary>
        /// Gets the widget that shows the parameter: the override when one is set, else the parameter's own.
        /// </summary>
        public UI.Widgets ParameterWidget => this.parameterWidgetOverride ?? this.Parameter?.Widget ?? UI.Widgets.None;

        /// <summary>
        /// Gets or sets a widget that a view shows the parameter with instead of its own.
        /// </summary>
        public UI.Widgets? ParameterWidgetOverride
        {
            get => this.parameterWidgetOverride;
            set
            {
                if (this.SetPropertyValue(ref this.parameterWidgetOverride, value))
                {
                    this.OnPropertyChanged(nameof(this.ParameterWidget));
                }
            }
        }

        /// <summary>
        /// Gets or sets the decimal places a view shows the value with (null: none set).
        /// </summary>
        public int? DecimalPlaces
        {
            get => this.decimalPlaces;
            set
            {
                if (this.SetPropertyValue(ref this.decimalPlaces, value))
                {
                    this.OnDisplayFormChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a prefix that a view shows the value with instead of the validator's (null: none set).
        /// </summary>
        public Prefixes? ParameterPrefixOverride
        {
            get => this.parameterPrefixOverride;
            set
            {
                if (this.SetPropertyValue(ref this.parameterPrefixOverride, value))
                {
                    this.OnDisplayFormChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets units that a view shows the value with instead of the validator's (null: none set).
        /// </summary>
        public Units? ParameterUnitsOverride
        {
            get => this.parameterUnitsOverride;
            set
            {
                if (this.SetPropertyValue(ref this.parameterUnitsOverride, value))
                {
                    this.OnDisplayFormChanged();
                }
            }
        }

        /// <summary>
        /// Gets the view model of the parameter's validator, or null when it has none.
        /// </summary>
        public ValidationViewModel Validator => this.validator ?? (this.validator = this.Parameter?.Validator?.CreateValidationViewModel());

        /// <summary>
        /// Gets the SI prefix shown before the units: the override, else the validator's, when the widget takes one.
        /// </summary>
        public string ParameterPrefix
        {
            get
            {
                var prefix = this.ParameterPrefixOverride ?? this.Validator?.ValuePrefix ?? Prefixes.None;
                return this.ParameterWidget.AllowsSpecifiedUnitPrefixes() && prefix != Prefixes.None && prefix != Prefixes.Auto ? prefix.SiPrefix() : string.Empty;
            }
        }

        /// <summary>
        /// Gets the units shown after the value: the override, else the validator's, else the widget's default units.
        /// </summary>
        public string ParameterUnits
        {
            get
            {
                var units = this.ParameterUnitsOverride ?? this.Validator?.ValueUnits ?? Units.None;
                if (!this.ParameterWidget.AllowsSpecifiedUnits() || units == Units.None)
                {
                    units = this.ParameterWidget.GetAttributes().DefaultUnits;
                }

                return units.Abbreviation();
            }
        }

        /// <summary>
        /// Gets or sets whether the parameter is enabled: false while set off or while its parent entry in the device's enable hierarchy is off.
        /// </summary>
        public bool ParameterIsEnabled
        {
            get => this.parameterIsEnabled && this.Parameter != null && (this.ParentDevice?.EnableHierarchy?[this.Parameter]?.Parent?.IsEnabled ?? true);

            // A wizard controller turns a parameter off, e.g. while another setting makes it meaningless.
            set => this.SetPropertyValue(ref this.parameterIsEnabled, value, nameof(this.ParameterIsEnabled));
        }

        private bool parameterIsEnabled = true;

        /// <summary>
        /// Gets or sets whether a value entered is held until <see cref="CommitDeferredWrite"/>.
        /// </summary>
        public bool DeferredWrite
        {
            get => this.deferredWrite;
            set => this.SetPropertyValue(ref this.deferredWrite, value, nameof(this.DeferredWrite));
        }

        /// <summary>
        /// Gets or sets whether a change of the parameter is left unshown until the next refresh.
        /// </summary>
        public bool DeferredRead
        {
            get => this.deferredRead;
            set
            {
                if (this.SetPropertyValue(ref this.deferredRead, value, nameof(this.DeferredRead)) && !value)
                {
                    this.RefreshParameterValue();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the value shown may no longer change (while a wizard controller runs).
        /// </summary>
        public bool DoNotAllowValueUpdate { get; set; }

        public abstract object ParameterValueObject { get; }

        public virtual string ParameterDisplayValue => Convert.ToString(this.ParameterValueObject, System.Globalization.CultureInfo.CurrentCulture);

        public object GetParameterValue() => this.ParameterValueObject;

        /// <summary>
        /// Sets the value from a script or a saved state: text is parsed into the parameter's data type.
        /// </summary>
        public abstract ValidationResult TrySetParameterValue(object value);

        public abstract void CommitDeferredWrite();

        public abstract void SetParameterValueToDefault();

        public virtual bool ContainsParameter(IDeviceParameter parameter) => ReferenceEquals(this.Parameter, parameter);

        public void LinkTo(DeviceParameterViewModel other)
        {
            if (other != null && other != this && !this.linked.Contains(other))
            {
                this.linked.Add(other);
            }
        }

        public void Unlink(DeviceParameterViewModel other)
        {
            this.linked.Remove(other);
        }

        public void OnErrorChanged()
        {
            this.OnPropertyChanged(nameof(this.HasError));
            this.OnPropertyChanged("ParameterValue");
        }

        /// <summary>
        /// Reads the parameter's value into the view again (a wizard controller does so after a change that moves
        /// derived values).
        /// </summary>
        public void PerformRead() => this.RefreshParameterValue();

        protected virtual void RefreshParameterValue()
        {
            this.OnPropertyChanged("ParameterValue");
            this.OnPropertyChanged(nameof(this.ParameterValueObject));
            this.OnPropertyChanged(nameof(this.ParameterDisplayValue));
        }

        private void OnDisplayFormChanged()
        {
            this.OnPropertyChanged(nameof(this.ParameterPrefix));
            this.OnPropertyChanged(nameof(this.ParameterUnits));
        }

        protected virtual void OnParameterValueChanged()
        {
            EventArgs.Empty.Raise(this, ref this.ParameterValueChanged);
            foreach (var other in this.Linked)
            {
                other.RefreshParameterValue();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.Parameter != null)
            {
                this.Parameter.DataChanged -= this.ParameterOnDataChanged;
            }

            base.Dispose(disposing);
        }

        private void ParameterOnDataChanged(object sender, DeviceDataChangedEventArgs e)
        {
            if (!this.deferredRead && !this.DoNotAllowValueUpdate)
            {
                this.RefreshParameterValue();
            }

            EventArgs.Empty.Raise(this, ref this.ParameterValueChanged);
        }
    }

    /// <summary>
    /// The view model of a parameter of data type <typeparamref name="T"/>.
    /// </summary>
    public class DeviceParameterViewModel<T> : DeviceParameterViewModel
    {
        private T pendingValue;
        private bool hasPendingValue;

        public DeviceParameterViewModel(IObjectNode parent, IDeviceParameter<T> parameter, EventMediator mediator)
            : base(parent, parameter, mediator)
        {
        }

        public new IDeviceParameter<T> Parameter => (IDeviceParameter<T>)base.Parameter;

        /// <summary>
        /// Gets or sets the value shown; setting it writes the parameter unless writes are deferred.
        /// </summary>
        public T ParameterValue
        {
            get => this.hasPendingValue ? this.pendingValue : this.Parameter.Data;
            set => this.TrySetParameterValue(value);
        }

        public override object ParameterValueObject => this.ParameterValue;

        public virtual ValidationResult TrySetParameterValue(T value)
        {
            var result = this.Parameter.Validator?.Validate(value) ?? ValidationResult.Success;
            this.Validation.ClearErrors(this, nameof(this.ParameterValue));
            if (result.IsError)
            {
                this.Validation.AddMessage(this, nameof(this.ParameterValue), result);
                this.OnErrorChanged();
                return result;
            }

            if (this.DeferredWrite)
            {
                this.pendingValue = value;
                this.hasPendingValue = true;
                this.RefreshParameterValue();
            }
            else
            {
                this.hasPendingValue = false;
                this.Parameter.TrySetData(value, out result);
            }

            this.OnErrorChanged();
            this.OnParameterValueChanged();
            return result;
        }

        public override ValidationResult TrySetParameterValue(object value)
        {
            T typed;
            try
            {
                if (value is T t)
                {
                    typed = t;
                }
                else if (value is string text && typeof(T) == typeof(System.Numerics.BigInteger))
                {
                    typed = (T)(object)System.Numerics.BigInteger.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (value is string text2)
                {
                    typed = (T)System.ComponentModel.TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text2);
                }
                else
                {
                    typed = (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is NotSupportedException || ex is OverflowException || ex is ArgumentException)
            {
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ConversionError, $"\"{value}\" is not a {typeof(T).Name} value");
            }

            return this.TrySetParameterValue(typed);
        }

        public override void CommitDeferredWrite()
        {
            if (this.hasPendingValue)
            {
                this.hasPendingValue = false;
                this.Parameter.TrySetData(this.pendingValue, out _);
                this.RefreshParameterValue();
            }
        }

        public override void SetParameterValueToDefault()
        {
            this.TrySetParameterValue(this.Parameter.GetData(DeviceDataLevel.Default));
        }

        protected override void RefreshParameterValue()
        {
            base.RefreshParameterValue();
        }
    }
}
