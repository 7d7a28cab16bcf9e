using System;

namespace DortaTor.Csa.Classes
{
    /// <summary>
    /// Provides a mapping of a display name to a value.
    /// </summary>
    /// <typeparam name="TData">The underlying type of the value.</typeparam>
    public class EnumerationElement<TData> : IEquatable<EnumerationElement<TData>>
    {
        /// <summary>
        /// Both fields are fixed after construction, so equality and the hash code stay stable
        /// while an element sits in a hashed collection.
        /// </summary>
        private readonly TData value;
        private readonly string displayName = string.Empty;

        /// <summary>
        /// An element with only a name, e.g. "-none-", whose value is the default.
        /// </summary>
        public EnumerationElement(string displayName)
            : this(displayName, default(TData))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumerationElement{TData}"/> class.
        /// </summary>
        /// <param name="displayName">The name of the value.</param>
        /// <param name="value">The value.</param>
        public EnumerationElement(string displayName, TData value)
        {
            // A null display name replaces the empty-string default.
            this.displayName = displayName;
            this.value = value;
        }

        /// <summary>
        /// Gets the name of the value.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return displayName;
            }
        }

        /// <summary>
        /// Gets the value associated with the enumeration element.
        /// </summary>
        public TData Value
        {
            get
            {
                return value;
            }
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the other parameter; otherwise, false.
        /// </returns>
        public bool Equals(EnumerationElement<TData> other)
        {
            // Elements are equal when display names match ordinally and values match by
            // object.Equals; two null values count as equal. Extra state in derived classes, such
            // as a lookup value or Enabled, is not compared.
            return other != null && displayName == other.displayName && object.Equals(value, other.value);
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="obj">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the other parameter; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as EnumerationElement<TData>);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // A null value hashes by display name alone, which matches null values comparing equal
            // in Equals.
            if (value != null)
            {
                return (this.displayName ?? string.Empty).GetHashCode().CombineHash(value.GetHashCode());
            }
            else
            {
                return (this.displayName ?? string.Empty).GetHashCode();
            }
        }
    }
}
