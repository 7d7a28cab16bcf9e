using System;

namespace DortaTor.Csa.Numerics
{
    /// <summary>
    /// A class interface for range of the specified type.
    /// </summary>
    /// <typeparam name="T">T must be convertable to double, maintains no more than 10 fraction digits to maintain predictable conversions.</typeparam>
    public interface IRange<T> : IRange where T : IComparable<T>
    {
        /// <summary>
        /// The min point on the range.
        /// </summary>
        new T Min { get; set; }

        /// <summary>
        /// The max point on the range.
        /// </summary>
        new T Max { get; set; }
    }
}
