/*
 * Exposes the Win32 LoadLibrary function through P/Invoke so a native library can be loaded by
 * path.
 */
#region Using Directives

using System;
using System.Runtime.InteropServices;

#endregion

namespace DortaTor.Vector.Scripting.Python._ApiInterfaces
{
    /// <summary>
    /// Summary description for Kernal32.
    /// </summary>
    static class Kernal32
    {
        /// <summary>
        /// CharSet.Unicode selects the wide-character LoadLibraryW; a zero handle means loading
        /// failed.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static public extern IntPtr LoadLibrary(string lpFileName);
    }
}
