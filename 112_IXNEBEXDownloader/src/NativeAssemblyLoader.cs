/*
 * Loads a native DLL into the process only after checking from its PE header that its machine type
 * matches the process bitness. TryLoadNativeAssembly rethrows out-of-memory and
 * ApplicationException, but turns any other failure into a trace line and false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace IXNEBEXDownloader
{
    internal static class NativeAssemblyLoader
    {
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
                Trace.WriteLine("Error while loading native assembly " + assemblyPath);
            }

            return false;
        }

        internal static bool LoadNativeAssembly(string assemblyPath)
        {
            bool check32bit = false;

            using (FileStream fs = new FileStream(assemblyPath, FileMode.Open, FileAccess.Read))
            using (BinaryReader binReader = new BinaryReader(fs))
            {
                // Offset 0x3c of the DOS header holds the file offset of the PE signature.
                fs.Seek(0x3c, SeekOrigin.Begin);
                int PEOffset = binReader.ReadInt32();
                fs.Seek(PEOffset, SeekOrigin.Begin);
                uint PEHead = binReader.ReadUInt32();

                if (PEHead != 0x00004550)   //"PE\0\0", little-endian"
                {
                    return false;
                }

                // The two bytes right after the signature are the COFF machine field: 0x014c is
                // x86, 0x8664 is x64 and 0x0200 is Itanium.
                ushort machineUint = binReader.ReadUInt16();

                bool check64bit = machineUint == 0x8664 || machineUint == 0x0200;
                check32bit = machineUint == 0x014c;

                if (!check32bit && !check64bit)
                {
                    return false;
                }

                // check32bit now means "matches this process": a 64-bit process accepts only the
                // 64-bit machine types and a 32-bit process only x86. For example, an x86 DLL in a
                // 64-bit process gives false.
                check32bit = ((Environment.Is64BitProcess) && (check64bit)) ||
                             ((Environment.Is64BitProcess == false) && (check32bit));
            }

            if (check32bit == false)
            {
                return false;
            }

            // LoadLibrary returns a null handle on failure, so a nonzero handle means the DLL is
            // loaded.
            return LoadLibrary(assemblyPath) != IntPtr.Zero;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibrary(string assemblyPath);
    }
}
