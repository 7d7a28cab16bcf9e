namespace DortaTor.Csa.Numerics
{
    using System;

    using DortaTor.Csa.Exceptions;

    /// <summary>
    /// The range.
    /// </summary>
    /// <typeparam name="T">
    /// </typeparam>
    public class Range<T> : RangeBase where T : IComparable<T>
    {
        #region Constants

        /// <summary>
        /// The max name.
        /// </summary>
        private const string MaxName = "max";

        /// <summary>
        /// The min name.
        /// </summary>
        private const string MinName = "min";

        #endregion

        #region Fields

        /// <summary>
        /// The max.
        /// </summary>
        private T max;

        /// <summary>
        /// The min.
        /// </summary>
        private T min;

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Range{T}"/> class.
        /// </summary>
        /// <param name="min">
        /// The min.
        /// </param>
        /// <param name="max">
        /// The max.
        /// </param>
        public Range(T min, T max)
        {
            // The constructor skips the null and order checks that Create performs, so it can
            // build a range where Min exceeds Max.
            this.min = min;
            this.max = max;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets Max.
        /// </summary>
        public virtual T Max
        {
            get
            {
                return this.max;
            }

            // The setters do not recheck order, so Min can be moved past Max, and then Contains
            // returns false for every value.
            set
            {
                this.max = value;
            }
        }

        /// <summary>
        /// Gets or sets Min.
        /// </summary>
        public virtual T Min
        {
            get
            {
                return this.min;
            }

            set
            {
                this.min = value;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The create.
        /// </summary>
        /// <param name="min">
        /// The min.
        /// </param>
        /// <param name="max">
        /// The max.
        /// </param>
        /// <returns>
        /// The <see cref="Range{T}"/>.
        /// </returns>
        public static Range<T> Create(T min, T max)
        {
            // Null checks run before the comparison, because CompareTo on a null bound would throw
            // NullReferenceException.
            ExceptionHelpers.AssertParameterNotNull(min, MinName);
            ExceptionHelpers.AssertParameterNotNull(max, MaxName);
            AssertIsValidRange(min, max);

            return new Range<T>(min, max);
        }

        /// <summary>
        /// The contains.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// True if the range contains the value, false otherwise.
        /// </returns>
        public bool Contains(T value)
        {
            var retVal = false;

            // Both bounds are inclusive. A null value throws for reference types, because
            // CompareTo is called on value itself.
            if (value.CompareTo(this.min) >= 0 && value.CompareTo(this.max) <= 0)
            {
                retVal = true;
            }

            return retVal;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The do set max.
        /// </summary>
        /// <param name="max">
        /// The max.
        /// </param>
        protected override void DoSetMax(object max)
        {
            // The cast throws InvalidCastException when the object is not a T; no order check
            // follows the assignment.
            this.max = (T)max;
        }

        /// <summary>
        /// The do set min.
        /// </summary>
        /// <param name="min">
        /// The min.
        /// </param>
        protected override void DoSetMin(object min)
        {
            this.min = (T)min;
        }

        /// <summary>
        /// Get Max Object
        /// </summary>
        /// <returns>
        /// The <see cref="object"/>.
        /// </returns>
        protected override object DoGetMax()
        {
            return max;
        }

        /// <summary>
        /// Get Min Object
        /// </summary>
        /// <returns>
        /// The <see cref="object"/>.
        /// </returns>
        protected override object DoGetMin()
        {
            return min;
        }

        protected override Type DoGetType()
        {
            return typeof(T);
        }

        /// <summary>
        /// The assert is valid range.
        /// </summary>
        /// <param name="min">
        /// The min.
        /// </param>
        /// <param name="max">
        /// The max.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// An ArgumentOutOfRangeException with a message.
        /// </exception>
        private static void AssertIsValidRange(T min, T max)
        {
            // Equal bounds pass, so a one-value range is allowed even though the message says
            // greater than.
            if (max.CompareTo(min) < 0)
            {
                throw new ArgumentOutOfRangeException(
                    MaxName,
                    "Range \"{0}\" value must be greater than \"{1}\" value.".FormatCurrent(MaxName, MinName));
            }
        }

        #endregion
    }
}
