/*
 * Declares array operations on Python objects passed as IntPtr handles: reading size and type, and
 * copying between .NET Array values and Python objects.
 */
#region Using Directives

using System;

#endregion

namespace DortaTor.Vector.Scripting.Python._ApiInterfaces
{
    interface IPyArrayApi
    {
        int PyArray_Size(IntPtr o);
        int PyArray_GetType(IntPtr o);
        IntPtr PyArray_FromArray( Array values, int type );
        int PyArray_ToArray(IntPtr o, Array values);
    }
}
