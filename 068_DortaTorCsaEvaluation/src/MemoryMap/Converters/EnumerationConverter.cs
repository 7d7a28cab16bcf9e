using System.Collections.Generic;
using System.Numerics;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.MemoryMap.Extensions;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.MemoryMap.Converters
{
    /// <summary>
    /// Converter for enum registers that are read as an integer.
    /// </summary>
    internal class EnumerationConverter : EnumerationValidator<int>, IBitConverter<int>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnumerationConverter"/> class.
        /// </summary>
        /// <param name="elements">EnumerationElements to cross-reference enum name to value.</param>
        public EnumerationConverter(List<EnumerationElement<int>> elements)
        {
            // Each element is registered through AddElement, so the validator's own rules apply to
            // every entry.
            elements.ForEach(element => AddElement(element));
        }

        /// <summary>
        /// Validates the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Returns null if valid, otherwise the reason the data is not valid within the range.</returns>
        public ValidationResult Validate(BigInteger data)
        {
            int intValue;
            // The raw value is narrowed to an int before the enumeration check; a value outside
            // the int range returns the conversion error.
            ValidationResult conversionStatus = this.TryConvert(data, out intValue);

            return conversionStatus.IsError
              ? conversionStatus
              : base.Validate(intValue);
        }

        /// <summary>
        /// Converts the specified value from this data type to a <see cref="BigInteger"/>.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Returns a <see cref="BigInteger" />.</returns>
        public BigInteger ConvertToBigInteger(int data)
        {
            // Enumeration values map one to one onto the raw bits, with no scaling or offset.
            return data;
        }

        /// <summary>
        /// Converts the specified value from a <see cref="BigInteger" />.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Returns a T.</returns>
        public int ConvertFromBigInteger(BigInteger data)
        {
            // The explicit cast throws OverflowException when the raw value does not fit in an
            // int.
            return (int)data;
        }

        /// <summary>
        /// Converts the specified value from this data type to its unsigned 64-bit integer representation.
        /// </summary>
        /// <param name="data">The data to convert.</param>
        /// <returns>Value semantically equivalent to "data".</returns>
        public ulong ConvertToUInt64(int data)
        {
            // In the default unchecked context, a negative int wraps to a large ulong.
            return (ulong)data;
        }

        /// <summary>
        /// Converts the specified value from an unsigned 64-bit integer representation to a type of <see cref="int" />.
        /// </summary>
        /// <param name="data">The data to convert.</param>
        /// <returns>Value semantically equivalent to "data".</returns>
        public int ConvertFromUInt64(ulong data)
        {
            return (int)data;
        }

        /// <summary>
        /// Converts the specified value from this data type to its unsigned 32-bit integer representation.
        /// </summary>
        /// <param name="data">The data to convert.</param>
        /// <returns>Value semantically equivalent to "data".</returns>
        public uint ConvertToUInt32(int data)
        {
            return (uint)data;
        }

        /// <summary>
        /// Converts the specified value from an unsigned 32-bit integer representation to a type of <see cref="int" />.
        /// </summary>
        /// <param name="data">The data to convert.</param>
        /// <returns>Value semantically equivalent to "data".</returns>
        public int ConvertFromUInt32(uint data)
        {
            // In the default unchecked context, a uint above int.MaxValue wraps to a negative int.
            return (int)data;
        }
    }
}
