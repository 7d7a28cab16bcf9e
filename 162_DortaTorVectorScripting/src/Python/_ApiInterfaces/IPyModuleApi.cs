/*
 * Declares module functions named after the CPython C API, covering creation, dictionary and name
 * access, and adding objects or constants by name.
 */
#region Using Directives

using System;

#endregion

namespace DortaTor.Vector.Scripting.Python._ApiInterfaces
{
    /// <remarks>Reference CPython Source code PythonX.X/DOCS/API/module.html</remarks>
    interface IPyModuleApi
    {
        IntPtr PyModule_New(IntPtr name);
        IntPtr PyModule_GetDict(IntPtr module);
        string PyModule_GetName(IntPtr module);
        string PyModule_GetFilename(IntPtr module);
        /// <summary>
        /// In CPython, PyModule_AddObject steals the reference to value only when it succeeds.
        /// </summary>
        int PyModule_AddObject(IntPtr module, string name, IntPtr value);
        int PyModule_AddIntConstant(IntPtr module, string name, int value);
        int PyModule_AddStringConstant(IntPtr module, string name, string value);
    }
}
