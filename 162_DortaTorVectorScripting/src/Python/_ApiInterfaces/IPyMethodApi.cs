/*
 * Declares creation of a bound method object from a function, an instance and a class, and lookup
 * of a method's class.
 */
#region Using Directives

using System;

#endregion

namespace DortaTor.Vector.Scripting.Python._ApiInterfaces
{
    interface IPyMethodApi
    {
        IntPtr PyMethod_New(IntPtr func, IntPtr self, IntPtr cls);
        IntPtr PyMethod_Class(IntPtr meth);
    }
}
