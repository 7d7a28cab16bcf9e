using DortaTor.Vector.Scripting.Python._ApiInterfaces;
using System;

namespace DortaTor.Vector.Scripting.Python
{
    /// <summary>
    /// Represents a Python integer object.
    /// </summary>
    public class PyInt : PyObject
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="interpreter">The PythonInterpreter this object is tied to.</param>
        /// <param name="value">The initial value of this Python integer object.</param>
        internal PyInt(PythonInterpreter interpreter, Int32 value) : base(interpreter, ((IPyIntApi)interpreter).PyInt_FromLong(value), true)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="interpreter">The PythonInterpreter this object is tied to.</param>
        /// <param name="ptr">The pointer to the underlying Python object.</param>
        /// <param name="new_ref">Whether a new python object is created. If true, the destructor will decrement the Python interpreter reference count.</param>
        internal PyInt(PythonInterpreter interpreter, IntPtr ptr, bool new_ref) : base(interpreter, ptr, new_ref)
        {
        }

        /// <summary>
        /// Converts this Python integer object to a 32-bit integer.
        /// </summary>
        /// <returns>The 32-bit integer this Python integer object represents.</returns>
        public Int32 ToInt32()
        {
            // The value comes back through the interpreter's PyInt_AsLong binding, so values that
            // do not fit in 32 bits depend on that binding.
            return ((IPyIntApi)Interpreter).PyInt_AsLong(Ptr);
        }
    }
}
