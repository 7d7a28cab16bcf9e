using System;

namespace DortaTor.Csa.Classes
{
    /// <summary>
    /// Similar to <see cref="EnumerationElement{TData}"/> but with the addition of the being able to set a separate underlying display/description value.
    /// </summary>
    /// <typeparam name="TData">The underlying type of the value.</typeparam>
    public class EnumerationElementLookup<TData> : EnumerationElement<TData>
    {
        /// <summary>
        /// Starts at default(TData) and is independent of the base Value.
        /// </summary>
        private TData lookupValue;
        private bool enabled = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumerationElementLookup{TData}"/> class.
        /// </summary>
        /// <param name="displayName">The name of the value.</param>
        /// <param name="value">The value.</param>
        public EnumerationElementLookup(string displayName, TData value)
            : base(displayName, value)
        {
        }

        /// <summary>
        /// Occurs when the underlying <see cref="LookupValue"/> changes.
        /// </summary>
        public event EventHandler<EventArgs<TData>> LookupValueChanged;

        /// <summary>
        /// Gets the lookup value used for parsing.
        /// </summary>
        public TData LookupValue
        {
            get
            {
                return lookupValue;
            }

            set
            {
                // The event is raised only on a real change, compared with object.Equals.
                if (!Equals(lookupValue, value))
                {
                    lookupValue = value;
                    new EventArgs<TData>(lookupValue).Raise(this, ref LookupValueChanged);
                }
            }
        }

        /// <summary>
        /// Gets or sets the enabled status of the item.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }

            set
            {
                // Every assignment raises LookupValueChanged with the current lookup value, even
                // when Enabled does not change.
                enabled = value;
                new EventArgs<TData>(lookupValue).Raise(this, ref LookupValueChanged);
            }
        }
    }
}
