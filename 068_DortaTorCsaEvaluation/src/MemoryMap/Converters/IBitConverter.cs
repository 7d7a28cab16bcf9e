using System.Numerics;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.MemoryMap.Converters
{
    /// <summary>
    /// Validates BigInteger data.
    /// </summary>
    public interface IBitConverter : IValidator
    {
        /// <summary>
        /// Validates the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Returns null if valid, otherwise the reason the data is not valid within the range.</returns>
        ValidationResult Validate(BigInteger data);
    }

    /// <summary>
    /// Converter/validator to convert and ensure data conforms to constraints such as enums and ranges.
    /// </summary>
    /// <typeparam name="TData">The type of the data.</typeparam>
    public interface IBitConverter<TData> : IBitConverter, IValidator<TData>
    {
        /// <summary>
        /// Converts the specified value from this display representation to a <see cref="BigInteger"/> representing <see cref="BitElement"/> data.
        /// </summary>
        /// <param name="data">The data.</param>
        BigInteger ConvertToBigInteger(TData data);

        /// <summary>
        /// Converts the specified value from a <see cref="BigInteger"/> representing <see cref="BitElement"/> data to this display representation.
        /// </summary>
        /// <param name="data">The data.</param>
        TData ConvertFromBigInteger(BigInteger data);
    }
}
