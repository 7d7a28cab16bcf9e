using System;

namespace DortaTor.Vector.Scripting.Python
{
    /// <summary>
    /// Represents data type objects in Python.
    /// </summary>
    public class PyTypeObject : PyObject
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="interpreter">The PythonInterpreter this object is tied to.</param>
        /// <param name="ptr">The pointer to the underlying Python object.</param>
        /// <param name="new_ref">Whether a new python object is created. If true, the destructor will decrement the Python interpreter reference count.</param>
        internal PyTypeObject(PythonInterpreter interpreter, IntPtr ptr, Boolean new_ref) : base(interpreter, ptr, new_ref)
        {
        }
    }
}
