/*
 * Declares tuple functions named after the CPython C API for creation, size, item access and
 * slicing.
 */
#region Using Directives

using System;

#endregion

namespace DortaTor.Vector.Scripting.Python._ApiInterfaces
{
    /// <remarks>Reference CPython Source code PythonX.X/DOCS/API/tuple.html</remarks>
    interface IPyTupleApi
    {
        IntPtr PyTuple_New(int len);
        int PyTuple_Size(IntPtr p);
        IntPtr PyTuple_GetItem(IntPtr p, int pos);
        /// <summary>
        /// In CPython, PyTuple_SetItem steals the reference to o and is meant for filling a freshly
        /// created tuple.
        /// </summary>
        int PyTuple_SetItem(IntPtr p, int pos, IntPtr o);
        IntPtr PyTuple_GetSlice(IntPtr p, int low, int high);
    }
}
