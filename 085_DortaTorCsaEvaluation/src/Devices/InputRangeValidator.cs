/*
 * Checks an input range by comparing its two bounds with CompareTo. A minimum that sorts above the
 * maximum gives an out-of-range error, and any other range, including equal bounds, passes.
 */
using System;
using System.Collections.Generic;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Devices
{
    /// <summary>
    /// Accepts an input range whose minimum is not above its maximum.
    /// </summary>
    public class InputRangeValidator<T> : IValidator<InputRange<T>>
        where T : IComparable<T>, IEquatable<T>
    {
        public ValidatorType Type => ValidatorType.InputRange;

        public IEnumerable<UI.Widgets> CompatibleWidgets => ValidatorWidgets.SupportingWidgets(typeof(InputRange<T>));

        public Validation.ViewModels.ValidationViewModel CreateValidationViewModel() => new Validation.ViewModels.ValidationViewModel(this);

        public ValidationResult Validate(InputRange<T> data)
        {
            // Equal bounds compare to zero and pass, while Min 5 with Max 3 compares above zero
            // and is refused.
            return data.Min.CompareTo(data.Max) > 0
                ? new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueOutOfRange, $"The minimum {data.Min} is above the maximum {data.Max}")
                : ValidationResult.Success;
        }
    }
}
