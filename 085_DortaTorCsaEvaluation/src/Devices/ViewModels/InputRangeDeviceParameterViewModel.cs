/*
 * Exposes a range device parameter's minimum and maximum as two separately bindable properties,
 * backed by a local range value. Setting either bound updates the local value and submits a range
 * through TrySetParameterValue. If the new bound crosses the other one, both bounds collapse to
 * that single value. Each submission clears validation errors and raises change notifications for
 * both bounds, and RefreshParameterValue pulls the model's bounds back in when they differ.
 */
using System;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Events;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Devices.ViewModels
{
    public class InputRangeDeviceParameterViewModel<T> : DeviceParameterViewModel<InputRange<T>>
        where T : IComparable<T>, IEquatable<T>
    {
        /// <summary>
        /// Working range read by MinValue and MaxValue; it starts from the parameter's data and is
        /// changed by the bound setters and RefreshParameterValue.
        /// </summary>
        private InputRange<T> parameterValue;
        
        public InputRangeDeviceParameterViewModel(IObjectNode parent, IDeviceParameter<InputRange<T>> parameter, EventMediator mediator) 
            : base(parent, parameter, mediator)
        {
            parameterValue = parameter.Data;
        }

        public T MaxValue
        {
            get => parameterValue.Max;
            set
            {
                if (!value.Equals(parameterValue.Max))
                {
                    parameterValue.Max = value;
                    // For example, with range 2..8 and MaxValue set to 1, 1 is below 2, so Min
                    // also becomes 1 and the range 1..1 is submitted.
                    if (value.CompareTo(MinValue) >= 0)
                    {
                        TrySetParameterValue(parameterValue);
                    }
                    else
                    {
                        parameterValue.Min = value;
                        TrySetParameterValue(new InputRange<T>(value, value));
                    }
                }
            }
        }

        public T MinValue
        {
            get => parameterValue.Min;
            set
            {
                if (!value.Equals(parameterValue.Min))
                {
                    parameterValue.Min = value;
                    // Mirror of MaxValue: with range 2..8 and MinValue set to 9, the range 9..9 is
                    // submitted.
                    if (value.CompareTo(MaxValue) <= 0)
                    {
                        TrySetParameterValue(parameterValue);
                    }
                    else
                    {
                        parameterValue.Max = value;
                        TrySetParameterValue(new InputRange<T>(value, value));
                    }
                }
            }
        }

        public override void SetParameterValueToDefault()
        {
            var defaultValue = Parameter.GetData(DeviceDataLevel.Default);
            // The local value and notifications change only when the default passes validation.
            if (TrySetParameterValue(defaultValue).Equals(ValidationResult.Success))
            {
                parameterValue = defaultValue;
                OnPropertyChanged(nameof(MinValue));
                OnPropertyChanged(nameof(MaxValue));
            }
        }

        public override ValidationResult TrySetParameterValue(InputRange<T> value)
        {
            var validationResult = base.TrySetParameterValue(value);
            // Errors are cleared whatever the result, and both bounds are re-announced because a
            // collapse changes both.
            Validation.ClearErrors(this);
            OnPropertyChanged(nameof(MaxValue));
            OnPropertyChanged(nameof(MinValue));
            return validationResult;
        }
        
        protected override void RefreshParameterValue()
        {
            base.RefreshParameterValue();
            var modelValue = Parameter.Data;
            // The bounds are copied one by one, and notifications are raised only when the model's
            // value differs.
            if (!parameterValue.Equals(modelValue))
            {
                parameterValue.Min = modelValue.Min;
                parameterValue.Max = modelValue.Max;
                OnPropertyChanged(nameof(MinValue));
                OnPropertyChanged(nameof(MaxValue));
            }
        }
    }
}
