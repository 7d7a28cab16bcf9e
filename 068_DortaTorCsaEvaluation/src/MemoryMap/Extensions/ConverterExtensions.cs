using System;
using System.Numerics;

using DortaTor.Csa.Evaluation.MemoryMap.Converters;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Extensions;

namespace DortaTor.Csa.Evaluation.MemoryMap.Extensions
{
    /// <summary>
    /// A collection of extension methods for the <see cref="IBitConverter"/> and <see cref="IBitConverter{T}"/> interface.
    /// </summary>
    public static class ConverterExtensions
    {
        /// <summary>
        /// Tries to convert the given <paramref name="data"/> to the value of type <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">The type of the value that is to be converted to.</typeparam>
        /// <param name="converter">The converter being operated on.</param>
        /// <param name="data">The data to be converted.</param>
        /// <param name="value">The value of type <typeparamref name="T"/> that is the converted value.</param>
        /// <returns>A <see cref="ValidationResult"/> indicating if the conversion was valid.</returns>
        public static ValidationResult TryConvert<T>(this Converters.IBitConverter<T> converter, BigInteger data,
                                                     out T value)
        {
            // A null converter throws rather than being reported as a validation error.
            converter.AssertNotNull(nameof(converter));

            try
            {
                // The listed conversion exceptions are turned into an error result; any other
                // exception still propagates to the caller.
                value = converter.ConvertFromBigInteger(data);
                return ValidationResult.Success;
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            catch (ArgumentException)
            {
            }
            catch (InvalidCastException)
            {
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }

            // On failure value is the type default, so callers must check the result before using
            // it.
            value = default(T);
            return new ValidationResult(
                ValidationMessageType.Error,
                ValidationMessageCode.ValueOutOfRange,
                $"Error converting {data} to type {typeof(T)}");
        }
    }
}
