using System;

namespace DortaTor.Csa
{
    /// <summary>
    /// Provides data for the events of CSA.
    /// </summary>
    public class ValueChangedEventArgs<TValue> : EventArgs
    {
        private TValue newValue;
        private TValue oldValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValueChangedEventArgs{TValue}"/> class.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        public ValueChangedEventArgs(TValue oldValue, TValue newValue)
        {
            // The old value comes first. Passing the arguments in the wrong order inverts them
            // without any error. Equal values are accepted.
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        /// <summary>
        /// Gets the new value.
        /// </summary>
        public TValue NewValue
        {
            get
            {
                return newValue;
            }
        }

        /// <summary>
        /// Gets the old value.
        /// </summary>
        public TValue OldValue
        {
            get
            {
                return oldValue;
            }
        }
    }
}
