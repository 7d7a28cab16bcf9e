using DortaTor.Vector.Scripting.Python._ApiInterfaces;
using System;

namespace DortaTor.Vector.Scripting.Python
{
    /// <summary>
    /// Represents a Python string object.
    /// </summary>
    public class PyString : PyObject
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="interpreter">The PythonInterpreter this object is tied to.</param>
        /// <param name="value">The value of this Python string.</param>
        internal PyString(PythonInterpreter interpreter, String value) : base(interpreter, ((IPyStringApi)interpreter).PyString_FromString(value), true)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="interpreter">The PythonInterpreter this object is tied to.</param>
        /// <param name="obj">The PyObject to create this string object with.</param>
        internal PyString(PythonInterpreter interpreter, PyObject obj) : base(interpreter, ((IPyObjectApi)interpreter).PyObject_Str(obj.Ptr), true)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="interpreter">The PythonInterpreter this object is tied to.</param>
        /// <param name="ptr">The pointer to the underlying Python object.</param>
        /// <param name="new_ref">Whether a new python object is created. If true, the destructor will decrement the Python interpreter reference count.</param>
        internal PyString(PythonInterpreter interpreter, IntPtr ptr, bool new_ref) : base(interpreter, ptr, new_ref)
        {
        }

        /// <summary>
        /// Returns the value of this Python string object as a standard string.
        /// </summary>
        /// <returns>The value of this Python string object as a standard string.</returns>
        public override String ToString()
        {
            return ((IPyStringApi)Interpreter).PyString_AsString(Ptr);
        }
    }
}
