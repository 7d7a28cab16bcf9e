#region Using Directives

using System;

#endregion

namespace DortaTor.Vector.Scripting.Python._ApiInterfaces
{
    /// <summary>
    /// Python Int Object Creation and Manipulation API
    /// </summary>
    interface IPyIntApi
    {
        // object creation
        IntPtr PyInt_FromLong(int ival);

        // Operations
        int PyInt_AsLong(IntPtr o);
    }

}
