/*
 * Pairs a protocol name with a validator for string platform values.
 */
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Hardware.Settings
{
    public interface IPlatformValidatorProvider
    {
        string Protocol { get; }
        VirtualEnumerationValidator<string> PlatformValidator { get; }
    }
}
