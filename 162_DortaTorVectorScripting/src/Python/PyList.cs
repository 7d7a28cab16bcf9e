using DortaTor.Vector.Scripting.Python._ApiInterfaces;
using System;
using System.Collections;

namespace DortaTor.Vector.Scripting.Python
{
    /// <summary>
    /// Represents a Python list object.
    /// </summary>
    public class PyList : PySequence, IList
    {
        /// <summary>
        /// Creates an empty list owning a new reference.
        /// </summary>
        internal PyList(PythonInterpreter interpreter)
            : this(interpreter, 0)
        {
        }

        internal PyList(PythonInterpreter interpreter, Int32 count)
            : base(interpreter, ((IPyListApi)interpreter).PyList_New(count), true)
        {
        }

        /// <summary>
        /// PyList_New fills every slot with null, so each slot must be assigned before the list is
        /// used from Python.
        /// </summary>
        internal PyList(PythonInterpreter interpreter, params PyObject[] values)
            : this(interpreter, values.Length)
        {
            for (int i = 0; i < values.Length; i++)
            {
                // The indexer steals each value's reference, so the values in the array no longer
                // decrement on dispose.
                this[i] = values[i];
            }
        }

        internal PyList(PythonInterpreter interpreter, IntPtr ptr, bool new_ref) : base(interpreter, ptr, new_ref)
        {
        }

        public override int Count
        {
            get
            {
                return ((IPyListApi)Interpreter).PyList_Size(Ptr);
            }
        }

        public override PySequence this[Int32 index_1, int index_2]
        {
            get
            {
                // The slice is a new reference; indexes follow PyList_GetSlice clamping.
                PyObject retObj = Interpreter.ToPyObject( ((IPyListApi)Interpreter).PyList_GetSlice(Ptr, index_1, index_2), true);
                if (retObj == null)
                {
                    Interpreter.ThrowLastError();
                }
                return retObj as PySequence;
            }
            set
            {
                // PyList_SetSlice does not steal value's reference, so the caller still owns and
                // must dispose value.
                if (((IPyListApi)Interpreter).PyList_SetSlice(Ptr, index_1, index_2, value.Ptr) != 0)
                {
                    Interpreter.ThrowLastError();
                }
            }
        }

        public PyTuple ToTuple()
        {
            // Copies the list into a new tuple; later list changes do not affect it.
            PyObject retObj = Interpreter.ToPyObject( ((IPySequenceApi)Interpreter).PySequence_Tuple(Ptr), true );
            if (retObj == null)
            {
                Interpreter.ThrowLastError();
            }
            return retObj as PyTuple;
        }

        public void Sort()
        {
            if (((IPyListApi)Interpreter).PyList_Sort(Ptr) != 0)
            {
                Interpreter.ThrowLastError();
            }
        }

        public void Reverse()
        {
            if (((IPyListApi)Interpreter).PyList_Reverse(Ptr) != 0)
            {
                Interpreter.ThrowLastError();
            }
        }

        #region IList Members

        /// <summary>
        /// Gets a value indicating whether the PyList object is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Gets or sets a specific element.
        /// </summary>
        /// <param name="index">The index of the element.</param>
        /// <returns>The element at the given index.</returns>
        public override object this[Int32 index]
        {
            get
            {
                // PyList_GetItem returns a borrowed reference, so the wrapper is made with new_ref
                // false and must not outlive the list's hold on the item.
                PyObject retObj = Interpreter.ToPyObject( ((IPyListApi)Interpreter).PyList_GetItem(Ptr, index), false );
                if (retObj == null)
                {
                    Interpreter.ThrowLastError();
                }
                return retObj;
            }
            set
            {
                // Values that are not PyObject become null and fail with NullReferenceException on
                // the next line.
                PyObject pyValue = value as PyObject;
                int res = ((IPyListApi)Interpreter).PyList_SetItem(Ptr, index, pyValue.Ptr);
                // PyList_SetItem takes over the reference even on failure, so the wrapper stops
                // owning it in both cases to avoid a second decrement.
                pyValue.StealRef();
                if (res != 0)
                {
                    Interpreter.ThrowLastError();
                }
            }
        }

        /// <summary>
        /// Removes the element at the given index.
        /// </summary>
        /// <param name="index">The index of the element to remove.</param>
        public void RemoveAt(int index)
        {
            // Negative indexes are handled Python-style by PySequence_DelItem.
            if (((IPySequenceApi)Interpreter).PySequence_DelItem(Ptr, index) == -1)
            {
                Interpreter.ThrowLastError();
            }
        }

        /// <summary>
        /// Inserts a new element in the list before the given index.
        /// </summary>
        /// <param name="index">The index before which the new element is to be inserted.</param>
        /// <param name="value">The new element to insert.</param>
        public void Insert(int index, object value)
        {
            // PyList_Insert adds its own reference, so the caller keeps ownership of value.
            if (((IPyListApi)Interpreter).PyList_Insert(Ptr, index, (value as PyObject).Ptr) == -1)
            {
                Interpreter.ThrowLastError();
            }
        }

        /// <summary>
        /// Removes the first occurence of the given value. If the value does not exist,
        /// this method does nothing.
        /// </summary>
        /// <param name="value">The value to be removed.</param>
        public void Remove(object value)
        {
            // IndexOf returns -1 when the value is missing, so Remove then does nothing.
            int index = IndexOf(value);
            if (index > -1)
                RemoveAt(index);
        }

        /// <summary>
        /// Check if the given value exists in the list.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>True, if the value is found in the list.</returns>
        public bool Contains(object value)
        {
            // PySequence_Contains returns 1, 0 or -1 on error.
            int val = ((IPySequenceApi)Interpreter).PySequence_Contains(Ptr, (value as PyObject).Ptr);
            if (val > -1)
            {
                return Convert.ToBoolean(val);
            }
            else
            {
                Interpreter.ThrowLastError();
            }
            return false;
        }

        /// <summary>
        /// Removes all elements from the list.
        /// </summary>
        public void Clear()
        {
            // Delete all items in place so every reference to this list sees it emptied.
            if (((IPyListApi)Interpreter).PyList_SetSlice(Ptr, 0, Count, IntPtr.Zero) != 0)
            {
                Interpreter.ThrowLastError();
            }
        }

        /// <summary>
        /// Returns the position of the first occurence of the given value.
        /// </summary>
        /// <param name="value">The value to search for.</param>
        /// <returns>The first position of the given value.</returns>
        public int IndexOf(object value)
        {
            // A missing value returns -1 before PySequence_Index is called, so no Python error is set.
            if (!Contains(value))
                return -1;
            return ((IPySequenceApi)Interpreter).PySequence_Index(Ptr, (value as PyObject).Ptr);
        }

        /// <summary>
        /// Inserts a new element at the end of the list.
        /// </summary>
        /// <param name="value">The new element to add.</param>
        /// <returns>The list index at which the given value is placed.</returns>
        public int Add(object value)
        {
            // PyList_Append does not steal the reference. The returned index is the position of
            // the newly appended item at the end of the list.
            if (((IPyListApi)Interpreter).PyList_Append(Ptr, (value as PyObject).Ptr) == 0)
            {
                return Count - 1;
            }
            Interpreter.ThrowLastError();
            return -1;
        }

        /// <summary>
        /// Gets a value indicating whether the list has a fixed size.
        /// </summary>
        public bool IsFixedSize
        {
            get { return false; }
        }
        #endregion
    }
}
