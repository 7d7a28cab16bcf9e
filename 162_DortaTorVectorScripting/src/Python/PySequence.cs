/*
 * Abstract base that presents a Python sequence as a non-generic .NET collection. Subclasses
 * supply Count and the element and slice indexers, and copying and enumeration are built on those
 * three.
 */
using System;
using System.Collections;

namespace DortaTor.Vector.Scripting.Python
{
    /// <summary>
    /// Represents a Python Sequence.
    /// </summary>
    public abstract class PySequence : PyObject, ICollection
    {
        internal PySequence(PythonInterpreter interpreter, IntPtr ptr, bool new_ref) : base(interpreter, ptr, new_ref)
        {
        }

        public abstract object this[Int32 index]
        {
            get;
            set;
        }

        /// <summary>
        /// Reads or writes the slice from index_1 up to, but not including, index_2.
        /// </summary>
        public abstract PySequence this[Int32 index_1, int index_2]
        {
            get;
            set;
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public void CopyTo(Array array, Int32 index)
        {
            // Stops at whichever runs out first, the sequence or the array. For example, with
            // Count 5, index 3 and an array of length 6, only elements 0 to 2 are copied.
            for (int i = 0; i < Count && (i + index) < array.Length; i++)
            {
                array.SetValue(this[i], index + i);
            }
        }

        public object SyncRoot
        {
            get { return null; }
        }

        public IEnumerator GetEnumerator()
        {
            return new PySequenceEnumerator(this);
        }

        public abstract int Count
        {
            get;
        }
    }
}
