#region Using Directives

using System;

#endregion

namespace DortaTor.Vector.Scripting.Python._ApiInterfaces
{
    /// <summary>
    /// Python String Object Creation and Manipulation API
    /// </summary>
    interface IPyStringApi
    {
        // object creation
        IntPtr PyString_FromString(string v);

        // Operations
        string PyString_AsString(IntPtr str);
    }
}
