/*
 * Declares list functions named after the CPython C API, each taking the list as an IntPtr handle,
 * with positions and slice bounds as ints.
 */
#region Using Directives

using System;

#endregion

namespace DortaTor.Vector.Scripting.Python._ApiInterfaces
{
    interface IPyListApi
    {
        IntPtr PyList_New(int len);
        int PyList_Size(IntPtr list);
        IntPtr PyList_GetItem(IntPtr list, int pos);
        /// <summary>
        /// In CPython, PyList_SetItem steals the reference to o, so the caller must not release
        /// that item afterwards.
        /// </summary>
        int PyList_SetItem(IntPtr list, int pos, IntPtr o);
        IntPtr PyList_GetSlice(IntPtr list, int low, int high);
        int PyList_SetSlice(IntPtr list, int low, int high, IntPtr itemlist);
        int PyList_Insert(IntPtr list, int index, IntPtr item);
        int PyList_Append(IntPtr list, IntPtr item);
        int PyList_Sort(IntPtr list);
        int PyList_Reverse(IntPtr list);
        IntPtr PyList_AsTuple(IntPtr list);
    }
}
