using System.Numerics;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.MemoryMap.Converters
{
    /// <summary>
    /// A converter that passes through the underlying meaning of a value..
    /// </summary>
    public class DefaultBitConverter : EmptyValidator<BigInteger>, IBitConverter<BigInteger>
    {
        /// <summary>
        /// Converts the specified value from this display representation to a <see cref="BigInteger"/> representing <see cref="BitElement"/> data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Returns a <see cref="BigInteger"/>.</returns>
        public BigInteger ConvertToBigInteger(BigInteger data)
        {
            // The pass-through converter returns the raw value unchanged in both directions.
            return data;
        }

        /// <summary>
        /// Converts the specified value from a <see cref="BigInteger"/> representing <see cref="BitElement"/> data to this display representation.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Returns a <see cref="BigInteger"/>.</returns>
        public BigInteger ConvertFromBigInteger(BigInteger data)
        {
            return data;
        }

        /// <summary>
        /// Converts the specified value from this display representation to a 64-bit integer representing <see cref="BitElement"/> data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Value semantically equivalent to "data".</returns>
        public ulong ConvertToUInt64(BigInteger data)
        {
            // The explicit BigInteger cast throws OverflowException for values outside the ulong
            // range, including negative ones.
            return (ulong)data;
        }

        /// <summary>
        /// Converts the specified value from a 64-bit integer representing <see cref="BitElement"/> data to this display representation.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Value semantically equivalent to "data".</returns>
        public BigInteger ConvertFromUInt64(ulong data)
        {
            return (BigInteger)data;
        }

        /// <summary>
        /// Converts the specified value from this display representation to a 32-bit integer representing <see cref="BitElement"/> data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Value semantically equivalent to "data".</returns>
        public uint ConvertToUInt32(BigInteger data)
        {
            // The explicit BigInteger cast throws OverflowException for values outside the uint
            // range.
            return (uint)data;
        }

        /// <summary>
        /// Converts the specified value from a 32-bit integer representing <see cref="BitElement"/> data to this display representation.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Value semantically equivalent to "data".</returns>
        public BigInteger ConvertFromUInt32(uint data)
        {
            // A uint always fits, so this conversion cannot fail.
            return (BigInteger)data;
        }
    }
}
