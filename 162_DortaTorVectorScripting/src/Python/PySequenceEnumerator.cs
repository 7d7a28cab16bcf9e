using System;
using System.Collections;

namespace DortaTor.Vector.Scripting.Python
{
    /// <summary>
    /// This class implements the standard .NET enumerator interface for a Python sequence object.
    /// </summary>
    class PySequenceEnumerator : IEnumerator
    {
        private PySequence sequence = null;
        private int index = 0;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sequence">The sequence to enumerate.</param>
        public PySequenceEnumerator(PySequence sequence)
        {
            this.sequence = sequence;
            this.index = -1;
        }

        /// <summary>
        /// Resets the enumerator.
        /// </summary>
        public void Reset()
        {
            index = -1;
        }

        /// <summary>
        /// Gets the current element in the sequence.
        /// </summary>
        public object Current
        {
            // Fetches the element from Python on every access.
            get { return sequence[index]; }
        }

        /// <summary>
        /// Advances the enumerator to the next element.
        /// </summary>
        /// <returns>
        /// true if the enumerator was successfully advanced to the next element;
        /// false if the enumerator has passed the end of the collection.
        /// </returns>
        public bool MoveNext()
        {
            index++;
            // Count is read live, so a shrinking sequence ends the loop early.
            return (index < sequence.Count);
        }
    }
}
