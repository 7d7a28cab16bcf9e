using DortaTor.Vector.Scripting.Python._ApiInterfaces;
using System;

namespace DortaTor.Vector.Scripting.Python
{
    /// <summary>
    /// Represents a Python floating point object.
    /// </summary>
    public class PyFloat : PyObject
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="interpreter">The PythonInterpreter this object is tied to.</param>
        /// <param name="value">The initial value of this Python float object.</param>
        internal PyFloat(PythonInterpreter interpreter, double value) : base(interpreter, ((IPyFloatApi)interpreter).PyFloat_FromDouble(value), true)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="interpreter">The PythonInterpreter this object is tied to.</param>
        /// <param name="ptr">The pointer to the underlying Python object.</param>
        /// <param name="new_ref">Whether a new python object is created. If true, the destructor will decrement the Python interpreter reference count.</param>
        internal PyFloat(PythonInterpreter interpreter, IntPtr ptr, bool new_ref) : base(interpreter, ptr, new_ref)
        {
        }

        /// <summary>
        /// Converts this Python float object to a floating point number.
        /// </summary>
        /// <returns>The floating point number this Python float object represents.</returns>
        public Double ToDouble()
        {
            // The interpreter must implement IPyFloatApi; the cast throws InvalidCastException
            // otherwise.
            return ((IPyFloatApi)Interpreter).PyFloat_AsDouble(Ptr);
        }

    }
}
