/*
 * Declares checks on the interpreter's pending exception: whether one exists, clearing it, and
 * fetching its type, value and traceback.
 */
#region Using Directives

using System;

#endregion

namespace DortaTor.Vector.Scripting.Python._ApiInterfaces
{
    interface IPyErrApi
    {
        IntPtr PyErr_Occurred();
        void PyErr_Clear();
        void PyErr_Fetch(ref IntPtr ptype, ref IntPtr pvalue, ref IntPtr ptraceback);
    }
}
