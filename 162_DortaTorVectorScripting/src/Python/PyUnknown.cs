using System;

namespace DortaTor.Vector.Scripting.Python
{
    /// <summary>
    /// Represents unknown Python object.
    /// </summary>
    public class PyUnknown : PyObject
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="interpreter">The PythonInterpreter this object is tied to.</param>
        /// <param name="ptr">The pointer to the underlying Python object.</param>
        /// <param name="new_ref">Whether a new python object is created. If true, the destructor will decrement the Python interpreter reference count.</param>
        internal PyUnknown(PythonInterpreter interpreter, IntPtr ptr, bool new_ref) : base(interpreter, ptr, new_ref)
        {
        }
    }
}
