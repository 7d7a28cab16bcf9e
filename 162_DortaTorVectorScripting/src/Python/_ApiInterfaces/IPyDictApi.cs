/*
 * Declares dictionary functions named after the CPython C API, with every Python object passed as
 * an IntPtr handle; the String variants take a .NET string key instead of a key object.
 */
#region Using Directives

using System;

#endregion

namespace DortaTor.Vector.Scripting.Python._ApiInterfaces
{
    /// <remarks>Reference CPython Source code PythonX.X/DOCS/API/dict.html</remarks>
    interface IPyDictApi
    {
        IntPtr PyDict_New();
        void PyDict_Clear( IntPtr p );
        int PyDict_Contains( IntPtr p, IntPtr key );
        IntPtr PyDict_Copy( IntPtr p );
        int PyDict_SetItem( IntPtr p, IntPtr key, IntPtr val );
        int PyDict_SetItemString( IntPtr p, string key, IntPtr val );
        int PyDict_DelItem( IntPtr p, IntPtr key );
        int PyDict_DelItemString( IntPtr p, string key );
        /// <summary>
        /// In CPython, PyDict_GetItem returns a borrowed reference, and it returns null without
        /// setting an error when the key is missing.
        /// </summary>
        IntPtr PyDict_GetItem( IntPtr p, IntPtr key );
        IntPtr PyDict_GetItemString( IntPtr p, string key );
        IntPtr PyDict_Items( IntPtr p );
        IntPtr PyDict_Keys( IntPtr p );
        IntPtr PyDict_Values( IntPtr p );
        int PyDict_Size( IntPtr p );
    }
}
