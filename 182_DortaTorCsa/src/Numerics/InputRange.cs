using System;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Numerics
{
    /// <summary>
    /// Represents a range of values
    /// </summary>
    /// <typeparam name="T">The data type of the range</typeparam>
    [CustomStringConverter(true, "StringConverters.InputRangeStringConverter", "Custom")]
    public struct InputRange<T> : IEquatable<InputRange<T>>, IRange<T>, IComparable<InputRange<T>> where T : IComparable<T>, IEquatable<T>
    {
        private T min;
        private T max;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="min">The minimum range value</param>
        /// <param name="max">The maximum range value</param>
        public InputRange(T min, T max)
        {
            // Nothing checks that min does not exceed max, so either order is stored as given.
            min.AssertNotNull(nameof(min));
            max.AssertNotNull(nameof(max));

            this.min = min;
            this.max = max;
        }

        /// <summary>
        /// The minimum value
        /// </summary>
        public T Min
        {
            get => min;
            set
            {
                // Setting an equal value is a no-op. The setters also do not enforce min <= max.
                if (!min.Equals(value))
                {
                    min = value;
                }
            }
        }

        /// <summary>
        /// The maximum value
        /// </summary>
        public T Max
        {
            get => max;
            set
            {
                if (!max.Equals(value))
                {
                    max = value;
                }
            }
        }

        /// <summary>
        /// The data type of the range
        /// </summary>
        public Type DataType => typeof(T);

        /// <summary>
        /// The IRange members return boxed copies, so changing them does not affect this struct.
        /// </summary>
        object IRange.Min => DoGetMin();

        object IRange.Max => DoGetMax();

        /// <summary>
        /// Tests for equality against another InputRange
        /// </summary>
        /// <param name="other">The InputRange to compare against</param>
        /// <returns>True if the ranges are equal</returns>
        public bool Equals(InputRange<T> other)
        {
            // Two ranges are equal only when both bounds are equal by T.Equals.
            return other.min.Equals(min)
                   && other.max.Equals(max);
        }

        /// <summary>
        /// Tests for equality against another InputRange
        /// </summary>
        /// <param name="obj">The InputRange to compare against</param>
        /// <returns>True if the ranges are equal</returns>
        public override bool Equals(object obj)
        {
            return obj is InputRange<T> && Equals((InputRange<T>)obj);
        }

        /// <summary>
        /// Supports IComparable interface
        /// </summary>
        /// <param name="other">The range to compare against</param>
        /// <returns>n -1 if this max and min are less than the other, 1 if it is greater and 0 if equal</returns>
        public int CompareTo(InputRange<T> other)
        {
            int minCompare = Min.CompareTo(other.min);
            return Math.Sign(minCompare != 0 ? minCompare : Max.CompareTo(other.Max));
        }

        /// <summary>
        /// Returns the string value of the range
        /// </summary>
        /// <returns>[min,max]</returns>
        public override string ToString()
        {
            // The format is "[min, max]", for example "[1, 5]". Each bound uses its own ToString,
            // which depends on the current culture.
            return '[' + min.ToString() + ", " + max.ToString() + ']';
        }

        private object DoGetMin()
        {
            return min;
        }
        private object DoGetMax()
        {
            return max;
        }
    }
}
