/*
 * Declares sequence functions named after the CPython C API for size, item and slice access,
 * membership, and conversion to a list or tuple.
 */
#region Using Directives

using System;

#endregion

namespace DortaTor.Vector.Scripting.Python._ApiInterfaces
{
    /// <remarks>Reference CPython Source code PythonX.X/DOCS/API/sequence.html</remarks>
    interface IPySequenceApi
    {
        int PySequence_Size(IntPtr o);
        /// <summary>
        /// In CPython, PySequence_GetItem returns a new reference, unlike PyList_GetItem and
        /// PyTuple_GetItem, which return borrowed ones.
        /// </summary>
        IntPtr PySequence_GetItem(IntPtr o, int i);
        int PySequence_SetItem(IntPtr o, int i, IntPtr v);
        int PySequence_DelItem(IntPtr o, int i);
        int PySequence_Contains(IntPtr o, IntPtr value);
        int PySequence_Index(IntPtr o, IntPtr value);
        IntPtr PySequence_GetSlice(IntPtr o, int i1, int i2);
        int PySequence_SetSlice(IntPtr o, int i1, int i2, IntPtr v);
        IntPtr PySequence_List(IntPtr o);
        IntPtr PySequence_Tuple(IntPtr o);
    }
}
