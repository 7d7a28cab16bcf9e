using System.Collections.Generic;
using System.Numerics;

namespace DortaTor.Csa.Evaluation.MemoryMap.Converters
{
    /// <summary>
    /// Converter that converts data to varying formats that can be used during a register read/modify/write operation.
    /// </summary>
    /// <typeparam name="TData">The type of the data.</typeparam>
    /// <remarks>
    /// Provides increased thread-safety and performance by reducing the number of operations during R/M/W by supporting native double-word formats.  Placed
    /// in the same library as <see cref="IBitConverter{TData}"/> to maintain the format-agnostic trait of the library.
    /// </remarks>
    public interface IMultiBitConverter<TData> : INativeBitConverter<TData>
    {
        /// <summary>
        /// Converts the specified sequence of values from this display representation to a sequence of <see cref="BigInteger"/>s representing <see cref="BitElement"/> data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>The converted sequence of <see cref="BigInteger"/>s.</returns>
        IEnumerable<BigInteger> ConvertToBigInteger(IEnumerable<TData> data);

        /// <summary>
        /// Converts the specified sequence of values from this display representation to a sequence of 64-bit integers representing <see cref="BitElement"/> data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>The converted sequence of <see cref="ulong"/>s.</returns>
        IEnumerable<ulong> ConvertToUInt64(IEnumerable<TData> data);

        /// <summary>
        /// Converts the specified sequence of values from this display representation to a sequence of 32-bit integers representing <see cref="BitElement"/> data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>The converted sequence of <see cref="uint"/>s.</returns>
        IEnumerable<uint> ConvertToUInt32(IEnumerable<TData> data);
        
        /// <summary>
        /// Converts the specified sequence of <see cref="BigInteger"/>s representing <see cref="BitElement"/> data to a collection of values in this display representation.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="offset">The number of bits to right-shift the converted data.</param>
        /// <returns>The converted collection of <typeparamref name="TData"/>.</returns>
        IEnumerable<TData> ConvertFromBigInteger(IEnumerable<BigInteger> data, int offset);

        /// <summary>
        /// Converts the specified sequence of 64-bit integers representing <see cref="BitElement"/> data to a collection of values in this display representation.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="offset">The number of bits to right-shift the converted data.</param>
        /// <returns>The converted collection of <typeparamref name="TData"/>.</returns>
        IEnumerable<TData> ConvertFromUInt64(IEnumerable<ulong> data, int offset);

        /// <summary>
        /// Converts the specified sequence of 32-bit integers representing <see cref="BitElement"/> data to a collection of values in this display representation.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="offset">The number of bits to right-shift the converted data.</param>
        /// <returns>The converted collection of <typeparamref name="TData"/>.</returns>
        IEnumerable<TData> ConvertFromUInt32(IEnumerable<uint> data, int offset);
    }
}
