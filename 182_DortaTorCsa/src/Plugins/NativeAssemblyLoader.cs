using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;

namespace DortaTor.Csa.Plugins
{
    /// <summary>
    /// Holds one handle per path string. Loading the same path twice overwrites the stored handle.
    /// </summary>
    internal static class NativeAssemblyLoader
    {
        static StringKeyDictionary<IntPtr> assemblyHandles = new StringKeyDictionary<IntPtr>();

        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Unicode)]
        static extern IntPtr LoadLibrary(string assemblyPath);

        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary", CharSet = CharSet.Unicode)]
        static extern bool FreeLibrary(IntPtr assemblyHandle);

        internal static bool TryLoadNativeAssembly(String assemblyPath)
        {
            var returnValue = ExceptionExtensions.TryExecute(() =>
            {
                return LoadNativeAssembly(assemblyPath);
            }, true, $"Error while loading native assembly {assemblyPath}", out Boolean success);

            // Non-short-circuit &: true only when no exception was caught and the load itself
            // reported true.
            return success & returnValue;
        }

        internal static bool LoadNativeAssembly(String assemblyPath)
        {
            bool isValidPEFile = false;
            // The header is checked before LoadLibrary so a library of the other architecture is
            // never handed to it.
            using (var fileStream = new FileStream(assemblyPath, FileMode.Open, FileAccess.Read))
            {
                using (var binaryReader = new BinaryReader(fileStream))
                {
                    // grab the location of the PE File section header from the DOS header
                    fileStream.Seek(0x3C, SeekOrigin.Begin);
                    // The DOS header field at 0x3C holds the file offset of the PE header.
                    Int32 offset = binaryReader.ReadInt32();

                    // move to the file header entry
                    fileStream.Seek(offset, SeekOrigin.Begin);
                    // read the PE signature
                    var signature = binaryReader.ReadUInt32();

                    // validate the PE signature (to make sure we're reading an assembly file)
                    if (signature != 0x4550) // "PE\0\0"
                        return false;

                    // read the machine type (which identifies the architecture the assembly is compiled against)
                    var machine = binaryReader.ReadUInt16();

                    // AMD64 and IA64 count as 64-bit and only I386 as 32-bit. Any other machine
                    // type is rejected.
                    const int IMAGE_FILE_MACHINE_AMD64 = 0x8664;
                    const int IMAGE_FILE_MACHINE_IA64 = 0x200;
                    const int IMAGE_FILE_MACHINE_I386 = 0x14C;

                    bool is64BitAssembly = machine == IMAGE_FILE_MACHINE_AMD64 || machine == IMAGE_FILE_MACHINE_IA64;
                    bool is32BitAssembly = machine == IMAGE_FILE_MACHINE_I386;
                    if (!is32BitAssembly && !is64BitAssembly)
                        return false;

                    // FINALLY, check to make sure that we're actually loading the correct assemblies
                    // if we don't, then we might get into an infinite recursive loop and try to
                    // load the assembly indefinitely
                    isValidPEFile = (Environment.Is64BitProcess && is64BitAssembly) || (!Environment.Is64BitProcess && is32BitAssembly);
                }
            }

            // when isValidPEFile is false, we were trying to incorrectly load an assembly that didn't match
            // the bitness (32/64-bit) of our C# AnyCPU process, so we block the recursive infinite loop here
            if (!isValidPEFile)
                return false;

            var returnValue = LoadLibrary(assemblyPath);
            if (returnValue == IntPtr.Zero)
                return false;
            // Stored under the exact path string, so freeing must pass the same string.
            assemblyHandles[assemblyPath] = returnValue;
            return returnValue != IntPtr.Zero;
        }

        internal static Boolean TryFreeNativeAssembly(String assemblyPath)
        {
            var returnValue = ExceptionExtensions.TryExecute(() =>
            {
                return FreeNativeAssembly(assemblyPath);
            }, true, $"Error while freeing native assembly {assemblyPath}", out Boolean success);

            return success & returnValue;
        }

        internal static Boolean FreeNativeAssembly(String assemblyPath)
        {
            IntPtr libraryPointer;
            // An unknown path returns false without calling FreeLibrary.
            var success = assemblyHandles.TryGetValue(assemblyPath, out libraryPointer);
            if (!success)
            {
                return false;
            }
            // The entry stays in the dictionary, so a later call for the same path passes the same
            // handle again.
            return FreeLibrary(assemblyHandles[assemblyPath]);
        }
    }
}
