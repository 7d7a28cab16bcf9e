using System;
using System.Collections.Generic;

namespace DortaTor.Csa.Numerics
{
    /// <summary>
    /// Class interface to manage an array that has an arbitrary size and segments the array on that size.
    /// </summary>
    /// <typeparam name="T">The type to use in the array.</typeparam>
    public interface ISegmentedArray<T> : IEnumerable<T>, ICloneable
    {
        /// <summary>
        /// Gets the number of elements in each segment.
        /// </summary>
        int SegmentSize { get; }

        /// <summary>
        /// Gets the number of elements in the segmented array.
        /// </summary>
        int Length { get; }

        /// <summary>
        /// Gets the number of elements in the segmented array.
        /// </summary>
        long LongLength { get; }

        /// <summary>
        /// Gets or sets the value of the array at the specified long index.
        /// </summary>
        /// <param name="index">The long index.</param>
        /// <returns>The value of the array.</returns>
        T this[long index] { get; set; }

        /// <summary>
        /// Gets or sets the value of the array at the specified index.
        /// </summary>
        /// <param name="index">The integer index.</param>
        /// <returns>The value of the array.</returns>
        T this[int index] { get; set; }

        /// <summary>
        /// Copies the requested portion of the array to the destination array.
        /// </summary>
        /// <param name="sourceIndex">The source index.</param>
        /// <param name="destinationArray">The destination array to copy to.</param>
        /// <param name="destinationIndex">The destination index.</param>
        /// <param name="length">The amount of data to copy.</param>
        void CopyTo(int sourceIndex, Array destinationArray, int destinationIndex, int length);

        /// <summary>
        /// Copies the requested portion of the array to the destination array.
        /// </summary>
        /// <param name="sourceIndex">The source index.</param>
        /// <param name="destinationArray">The destination array to copy to.</param>
        /// <param name="destinationIndex">The destination index.</param>
        /// <param name="length">The amount of data to copy.</param>
        void CopyTo(long sourceIndex, Array destinationArray, long destinationIndex, long length);

        /// <summary>
        /// Copies the requested portion of the array to the destination array.
        /// </summary>
        /// <param name="sourceIndex">The source index.</param>
        /// <param name="destinationArray">The destination array to copy to.</param>
        /// <param name="destinationIndex">The destination index.</param>
        /// <param name="length">The amount of data to copy.</param>
        void CopyTo(int sourceIndex, ISegmentedArray<T> destinationArray, int destinationIndex, int length);

        /// <summary>
        /// Copies the requested portion of the array to the destination array.
        /// </summary>
        /// <param name="sourceIndex">The source index.</param>
        /// <param name="destinationArray">The destination array to copy to.</param>
        /// <param name="destinationIndex">The destination index.</param>
        /// <param name="length">The amount of data to copy.</param>
        void CopyTo(long sourceIndex, ISegmentedArray<T> destinationArray, long destinationIndex, long length);
    }
}
