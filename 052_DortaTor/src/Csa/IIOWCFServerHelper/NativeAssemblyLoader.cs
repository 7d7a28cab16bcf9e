/*
 * Loads a native DLL into the current process, but only after its PE header shows that its bitness
 * matches the process. LoadNativeAssembly reads the header and calls the Win32 LoadLibrary
 * function. TryLoadNativeAssembly wraps it so that most failures become a traced false result.
 */
namespace DortaTor.Csa.IIOWCFServerHelper
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security.Principal;

    internal static class NativeAssemblyLoader
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibrary(string assemblyPath);

        /// <summary>
        /// Rethrows OutOfMemoryException and ApplicationException. Any other failure, such as a
        /// missing file or a header cut short, is traced and reported as false.
        /// </summary>
        internal static bool TryLoadNativeAssembly(string assemblyPath)
        {
            try
            {
                return LoadNativeAssembly(assemblyPath);

            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (ApplicationException)
            {
                throw;
            }
            catch
            {
                Trace.WriteLine($"Error while loading native assembly {assemblyPath}");
            }

            return false;
        }

        internal static bool LoadNativeAssembly(string assemblyPath)
        {
            bool is64BitFile = false;
            using (FileStream stream = new FileStream(assemblyPath, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // Offset 0x3C holds the file offset of the PE signature, and the two-byte
                    // Machine field follows that signature directly.
                    stream.Seek(0x3c, SeekOrigin.Begin);
                    Int32 peOffset = reader.ReadInt32();
                    stream.Seek(peOffset, SeekOrigin.Begin);
                    UInt32 peHead = reader.ReadUInt32();
                    if (peHead != 0x00004550) // "PE\0\0"
                        return false;

                    switch (reader.ReadUInt16())
                    {
                        case 0x014c: //386
                            is64BitFile = false;
                            break;
                        case 0x0200: //Intel IA64
                        case 0x8664: //AMD64
                            is64BitFile = true;
                            break;
                        default:
                            return false; //Unknown architecture
                    }
                }
            }

            // Bitness must match: a 64-bit process accepts 0x8664 or 0x0200, and a 32-bit process
            // accepts only 0x014c. So a 32-bit process given an AMD64 file returns false without
            // calling LoadLibrary.
            bool isCompatible = Environment.Is64BitProcess & is64BitFile || !Environment.Is64BitProcess & !is64BitFile;
            if (!isCompatible)
                return false;

            // True only when the library was loaded.
            return NativeAssemblyLoader.LoadLibrary(assemblyPath) != IntPtr.Zero;
        }
    }
}
