#region Using Directives

using System;

#endregion

namespace DortaTor.Vector.Scripting.Python._ApiInterfaces
{
    /// <summary>
    /// Python Float Object Creation and Manipulation API
    /// </summary>
    interface IPyFloatApi
    {
        IntPtr PyFloat_FromDouble(double v);
        /// <summary>
        /// Returns -1.0 on failure; check PyErr_Occurred to tell this apart from a real -1.0.
        /// </summary>
        double PyFloat_AsDouble(IntPtr pyfloat);
    }
}
