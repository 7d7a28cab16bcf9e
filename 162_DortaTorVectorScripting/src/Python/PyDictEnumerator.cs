using System;
using System.Collections;

namespace DortaTor.Vector.Scripting.Python
{
    /// <summary>
    /// This class enumerates the PyDict collection object.
    /// </summary>
    class PyDictEnumerator : IDictionaryEnumerator
    {
        /// <summary>
        /// Array of DictionaryEntry objects that correspond to the PyDict entries at the
        /// time of enumeration.
        /// </summary>
        private DictionaryEntry[] items;

        /// <summary>
        /// Index to the current element of the PyDict.
        /// </summary>
        private Int32 index = -1;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dict">The PyDict| to enumerate.</param>
        public PyDictEnumerator(PyDict dict)
        {
            // The entries are copied once here, so later changes to the dictionary do not show up
            // in this enumeration.
            if (dict != null && dict.Count > 0)
            {
                items = new DictionaryEntry[dict.Count];
                dict.CopyTo(items, 0);
            }
            else
            {
                // A null or empty dictionary yields an empty array, so MoveNext returns false at
                // once instead of failing.
                items = new DictionaryEntry[0];
            }
        }

        /// <summary>
        /// Validates the enumeration index and throws an exception if the index is
        /// out of range. The index could be out of range if the enumerator is
        /// returned before the first element or after the last element.
        /// </summary>
        private void _ValidateIndex()
        {
            // Index starts at -1 before the first MoveNext and stays at the last element once
            // MoveNext returns false.
            if(index < 0 || index >= items.Length)
            {
                throw new InvalidOperationException("Enumerator is before or after the collection.");
            }
        }

        /// <summary>
        /// Gets the Key of the current DictionaryEntry.
        /// </summary>
        public object Key
        {
            get
            {
                _ValidateIndex();
                return items[index].Key;
            }
        }
        
        /// <summary>
        /// Gets the Value of the current DictionaryEntry.
        /// </summary>
        public object Value
        {
            get
            {
                _ValidateIndex();
                return items[index].Value;
            }
        }

        /// <summary>
        /// Gets the current DictionaryEntry.
        /// </summary>
        public DictionaryEntry Entry
        {
            get
            {
                _ValidateIndex();
                return items[index];
            }
        }

        /// <summary>
        /// Resets the enumerator.
        /// </summary>
        public void Reset()
        {
            index = -1;
        }

        /// <summary>
        /// Gets the current element in the collection.
        /// </summary>
        public object Current
        {
            // Current returns a boxed DictionaryEntry, so reading it before MoveNext or after the
            // end throws like Entry does.
            get { return Entry; }
        }

        /// <summary>
        /// Advances the enumerator to the next DictionaryEntry.
        /// </summary>
        /// <returns>
        /// true if the enumerator was successfully advanced to the next element;
        /// false if the enumerator has passed the end of the collection.
        /// </returns>
        public bool MoveNext()
        {
            // Stops on the last element without moving past it; with zero items the test is -1 <
            // -1, which is false.
            if(index < (items.Length - 1))
            {
                index++;
                return true;
            }
            return false;
        }
    }
}
