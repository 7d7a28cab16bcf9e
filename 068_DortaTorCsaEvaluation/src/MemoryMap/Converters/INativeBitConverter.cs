namespace DortaTor.Csa.Evaluation.MemoryMap.Converters
{
    /// <summary>
    /// Converter that supports converting to various native integer formats.
    /// </summary>
    /// <typeparam name="TData">The type of the data.</typeparam>
    public interface INativeBitConverter<TData> : IBitConverter<TData>
    {
        /// <summary>
        /// Converts the specified value from this display representation to a 64-bit integer representing <see cref="BitElement"/> data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Value semantically equivalent to "data".</returns>
        ulong ConvertToUInt64(TData data);

        /// <summary>
        /// Converts the specified value from this display representation to a 32-bit integer representing <see cref="BitElement"/> data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Value semantically equivalent to "data".</returns>
        uint ConvertToUInt32(TData data);

        /// <summary>
        /// Converts the specified value from a 64-bit integer representing <see cref="BitElement"/> data to this display representation.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Value semantically equivalent to "data".</returns>
        TData ConvertFromUInt64(ulong data);

        /// <summary>
        /// Converts the specified value from a 32-bit integer representing <see cref="BitElement"/> data to this display representation.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Value semantically equivalent to "data".</returns>
        TData ConvertFromUInt32(uint data);
    }
}
