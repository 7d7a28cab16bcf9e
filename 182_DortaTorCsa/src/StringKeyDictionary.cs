namespace DortaTor.Csa
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// A dictionary with a string key that is always case insensitive.
    /// </summary>
    /// <typeparam name="TValue">The types of values stored in the dictionary.</typeparam>
    [Serializable]
    public class StringKeyDictionary<TValue> : Dictionary<string, TValue>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StringKeyDictionary{TValue}"/> class.
        /// </summary>
        /// <param name="capacity">The initial size of the dictionary.</param>
        public StringKeyDictionary(int capacity)
            : base(capacity, StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StringKeyDictionary{TValue}"/> class.
        /// </summary>
        /// <param name="dictionary">The dictionary to initialize from.</param>
        public StringKeyDictionary(IDictionary<string, TValue> dictionary)
            : base(dictionary, StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StringKeyDictionary{TValue}"/> class.
        /// </summary>
        public StringKeyDictionary()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StringKeyDictionary{TValue}"/> class. This constructor is
        /// required when implementing <see cref="ISerializable"/> but is not used directly by this class.
        /// </summary>
        /// <param name="info">A serialization info instance.</param>
        /// <param name="context">A serialization context.</param>
        public StringKeyDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
