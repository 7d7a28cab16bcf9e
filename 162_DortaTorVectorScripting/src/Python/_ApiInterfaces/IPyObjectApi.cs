/*
 * Declares generic object functions named after the CPython C API: attribute access by object or
 * string name, string conversion, type and dir lookup, and calling.
 */
#region Using Directives

using System;

#endregion

namespace DortaTor.Vector.Scripting.Python._ApiInterfaces
{
    /// <remarks>Reference CPython Source code PythonX.X/DOCS/API/object.html</remarks>
    interface IPyObjectApi
    {
        int PyObject_HasAttr(IntPtr o, IntPtr attr_name);
        int PyObject_HasAttrString(IntPtr o, string attr_name);
        IntPtr PyObject_GetAttr(IntPtr o, IntPtr attr_name);
        IntPtr PyObject_GetAttrString(IntPtr o, string attr_name);
        int PyObject_SetAttr(IntPtr o, IntPtr attr_name, IntPtr v);
        int PyObject_SetAttrString(IntPtr o, string attr_name, IntPtr v);
        int PyObject_DelAttr(IntPtr o, IntPtr attr_name);
        int PyObject_DelAttrString(IntPtr o, string attr_name);
        IntPtr PyObject_Str(IntPtr o);
        /// <summary>
        /// In CPython, this returns 1 when the object is callable and 0 otherwise.
        /// </summary>
        int PyCallable_Check(IntPtr o);
        /// <summary>
        /// In CPython, args must be a tuple, or null for no arguments; the result is a new
        /// reference, or null on error.
        /// </summary>
        IntPtr PyObject_CallObject(IntPtr callable_object, IntPtr args);
        IntPtr PyObject_Type(IntPtr o);
        IntPtr PyObject_Dir(IntPtr o);
    }
}
