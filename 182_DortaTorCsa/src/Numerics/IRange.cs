using System;

namespace DortaTor.Csa.Numerics
{
    /// <summary>
    /// A class interface for range
    /// </summary>
    public interface IRange
    {
        /// <summary>
        /// Gets the type of data for which this range applies.
        /// </summary>
        Type DataType { get; }

        /// <summary>
        /// The min point on the range.
        /// </summary>
        object Min { get; }

        /// <summary>
        /// The max point on the range.
        /// </summary>
        object Max { get; }
    }
}
