/*
 * Narrows the bounds of a virtual parameter's range validator in place; parameters whose validator
 * is not a range validator are left untouched.
 */
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Validation;

namespace ADC.Helpers;

public static class VirtualParameterExtension
{
    public static void SetValidatorRange<T>(this VirtualParameter<T> param, T min, T max)
        where T : global::System.IEquatable<T>, global::System.IComparable<T>
    {
        if (param.Validator is VirtualRangeValidator<T> validator)
        {
            validator.SetRange(min, max);
        }
    }
}
