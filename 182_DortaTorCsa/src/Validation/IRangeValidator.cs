/*
 * Adds minimum, maximum, increment and increment start values, each returned as object, to a
 * validator.
 */
namespace DortaTor.Csa.Validation
{
    public interface IRangeValidator : IValidator
    {
        object GetMinValue();
        object GetMaxValue();
        object GetIncrementValue();
        object GetIncrementStartValue();
    }
}
