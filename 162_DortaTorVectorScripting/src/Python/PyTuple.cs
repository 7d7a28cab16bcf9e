using DortaTor.Vector.Scripting.Python._ApiInterfaces;
using System;

namespace DortaTor.Vector.Scripting.Python
{
    /// <summary>
    /// Represents a Python tuple object.
    /// </summary>
    public class PyTuple : PySequence
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="interpreter">The PythonInterpreter this object is tied to.</param>
        /// <param name="count">The number of elements to include in the created tuple.</param>
        internal PyTuple(PythonInterpreter interpreter, Int32 count)
            : base(interpreter, ((IPyTupleApi)interpreter).PyTuple_New(count), true)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="interpreter">The PythonInterpreter this object is tied to.</param>
        /// <param name="values">The initial values of the tuple.</param>
        internal PyTuple(PythonInterpreter interpreter, params PyObject[] values)
            : this(interpreter, values.Length)
        {
            // Each assignment steals the value's reference into the tuple.
            for (int i = 0; i < values.Length; i++)
            {
                this[i] = values[i];
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="interpreter">The PythonInterpreter this object is tied to.</param>
        /// <param name="ptr">The pointer to the underlying Python object.</param>
        /// <param name="new_ref">Whether a new python object is created. If true, the destructor will decrement the Python interpreter reference count.</param>
        internal PyTuple(PythonInterpreter interpreter, IntPtr ptr, bool new_ref) : base(interpreter, ptr, new_ref)
        {
        }

        public override int Count
        {
            get
            {
                return ((IPyTupleApi)Interpreter).PyTuple_Size(Ptr);
            }
        }

        public override object this[int index]
        {
            get
            {
                // Borrowed item reference; the wrapper does not own it.
                PyObject retObj = Interpreter.ToPyObject( ((IPyTupleApi)Interpreter).PyTuple_GetItem(Ptr, index), false );
                if (retObj == null)
                {
                    Interpreter.ThrowLastError();
                }
                return retObj;
            }
            set
            {
                PyObject pyValue = value as PyObject;
                int res = ((IPyTupleApi)Interpreter).PyTuple_SetItem(Ptr, index, pyValue.Ptr);
                // PyTuple_SetItem steals the reference even on failure, so ownership is
                // dropped here in both cases.
                pyValue.StealRef();
                if (res != 0)
                {
                    Interpreter.ThrowLastError();
                }
            }
        }

        public override PySequence this[int index_1, int index_2]
        {
            get
            {
                // The slice is a new tuple reference owned by the wrapper.
                PyObject retObj = Interpreter.ToPyObject( ((IPyTupleApi)Interpreter).PyTuple_GetSlice(Ptr, index_1, index_2), true);
                if (retObj == null)
                {
                    Interpreter.ThrowLastError();
                }
                return retObj as PySequence;
            }
            set
            {
                // Tuples are immutable, so slice assignment is always rejected.
                throw new PyException("Cannot set a slice of a PyTuple.");
            }
        }

    }
}
