/*
 * Wraps a device parameter for display, exposing its name, id, widget and validation model, and
 * formatting its value as text. The base class formats the raw value with two decimals. The
 * generic subclass first looks for a matching enumeration display name, otherwise formats through
 * the parameter's widget with the validator's prefix and units. DecimalPlaces changes raise a
 * notification for the display text.
 */
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Validation.ViewModels;
using System;
using System.Globalization;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    public class ResultParameterViewModel : ViewModelBase
    {
        private int? decimalPlaces;

        public ResultParameterViewModel(IDeviceParameter parameter)
        {
            parameter.AssertNotNull(nameof(parameter));

            Parameter = parameter;
            Validator = parameter.Validator.CreateValidationViewModel();
            // Parameters that are not hex parameters get -1 as their bit width.
            HexParameterBitsWidth = (parameter as IHexParameter)?.HexParameterBitsWidth ?? -1;

        }

        public ValidationViewModel Validator { get; protected set; }

        public IDeviceParameter Parameter { get; private set; }

        public Widgets ParameterWidget
        {
            get
            {
                return Parameter.Widget;
            }
        }

        public int HexParameterBitsWidth { get; private set; }

        public int? DecimalPlaces
        {
            get { return decimalPlaces; }
            set
            {
                decimalPlaces = value;
                // Only the display text depends on this value, so that is the property notified;
                // the generic subclass uses 3 places when it is null.
                OnPropertyChanged(nameof(ParameterDisplayValue));
            }
        }

        public string UniqueId
        {
            get
            {
                return Parameter.UniqueId;
            }
        }

        public string Name
        {
            get { return Parameter.Name; }
        }

        public virtual string ParameterDisplayValue
        {
            get
            {
                string format = "{0:0.00}";
                // Uses the current culture, so 3.14159 shows as "3.14" in cultures with a dot
                // decimal separator and "3,14" in those with a comma.
                return string.Format(CultureInfo.CurrentCulture, format.Trim(), Parameter.Data);
            }
        }
    }

    public class ResultParameterViewModel<TData> : ResultParameterViewModel
        where TData : IEquatable<TData>, IComparable<TData>
    {
        private readonly IDeviceParameter<TData> parameter;

        public ResultParameterViewModel(IDeviceParameter<TData> parameter) : base(parameter)
        {
            this.parameter = parameter;
        }

        public override string ParameterDisplayValue
        {
            get
            {
                // When the validator offers enumerated choices, the choice whose value equals the
                // current data supplies the display name.
                var display = (Validator as EnumerationValidationViewModel<TData>)?.ValueChoices.OfType<EnumerationElement<TData>>().FirstOrDefault(c => object.Equals(c.Value, parameter.Data));

                if (display != null)
                {
                    return display.DisplayName;
                }

                object value = parameter.Data;
                // For an expression parameter, the calculated result is shown instead of the
                // stored data.
                parameter.RunIfType<ExpressionParameter>(p =>
                {
                    value = p.CalculatedResult.Value;
                });

                var validationPrefix = Validator.ValuePrefix;

                return ParameterWidget.FormatDisplayValue(value, DecimalPlaces ?? 3, validationPrefix, Validator.ValueUnits);
            }
        }
    }
}
