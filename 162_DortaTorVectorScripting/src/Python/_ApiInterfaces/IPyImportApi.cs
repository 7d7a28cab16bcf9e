/*
 * Declares module import functions named after the CPython C API; ImportModule takes a .NET
 * string, and the other functions that take arguments receive Python objects as IntPtr handles.
 */
#region Using Directives

using System;

#endregion

namespace DortaTor.Vector.Scripting.Python._ApiInterfaces
{
    interface IPyImportApi
    {
        IntPtr PyImport_ImportModule(string name);
        IntPtr PyImport_ImportModuleEx(IntPtr name, IntPtr globals, IntPtr locals, IntPtr fromlist);
        IntPtr PyImport_Import(IntPtr name);
        IntPtr PyImport_ReloadModule(IntPtr m);
        IntPtr PyImport_AddModule(IntPtr name);
        IntPtr PyImport_GetModuleDict();
    }
}
