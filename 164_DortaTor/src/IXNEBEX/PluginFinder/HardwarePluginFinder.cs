/*
 * Locates hardware plugin assemblies in the folder named by the IXNEBEX Path value under
 * HKEY_LOCAL_MACHINE. It loads each one and creates one instance of the class named after the file
 * plus ".IXNEBEX", using that class's parameterless constructor. The results are kept in a list
 * that lives as long as the finder, so the folder is searched only while that list is empty. A
 * failure outside the per-file load step clears the list and is rethrown wrapped.
 */
using System;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using DortaTor.IXNEBEX.Interfaces;
using System.Collections.Generic;

namespace DortaTor.IXNEBEX.PluginFinder
{
    /// <summary>
    /// Exposed to COM under this ProgId and GUID; AutoDual generates a class interface from the
    /// public members.
    /// </summary>
    [ProgId( "DortaTor.IXNEBEXPluginFinder" ), Guid( "BB740C7D-5470-4238-A95F-4EC945D8EA63" ), ClassInterface( ClassInterfaceType.AutoDual )]
    public class HardwarePluginFinder : IFindHardwarePlugins
    {
        /// <summary>
        /// Cache shared by every call on this instance; once it is filled, later calls return it as
        /// is, whatever filter they pass.
        /// </summary>
        private List<IHardwareInterface> found_interfaces = new List<IHardwareInterface>();

        #region IFindHardwarePlugins Members

        public string DisplayName
        {
            get
            {
                return "FindHardwarePlugins";
            }
        }

        public IHardwareInterface[] FindPlugins()
        {
            return FindPluginsFiltered("*");
        }

        /// <summary>
        /// The filter replaces the middle of the file name pattern, so "*" matches every
        /// DortaTor.IXNEBEX.Hardware.*.dll and "Foo" matches only that one file.
        /// </summary>
        public IHardwareInterface[] FindPluginsFiltered(string filter)
        {
            try
            {
                //cache the interfaces so we don't unnecessarily re-find them.
                if(found_interfaces.Count == 0)
                {
                    // Registry.GetValue returns the "" default when the value is absent and null
                    // when the key is absent; either makes GetFiles throw, which ends in the
                    // wrapped exception below.
                    string path = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DortaTor\\IXNEBEX\\", "Path", "");

                    string[] files = System.IO.Directory.GetFiles(path, "DortaTor.IXNEBEX.Hardware." + filter + ".dll");

                    for (int i = 0; i < files.Length; i++)
                    {
                        // Takes the file name without folder and ".dll", e.g.
                        // "C:\x\DortaTor.IXNEBEX.Hardware.Foo.dll" gives "DortaTor.IXNEBEX.Hardware.Foo";
                        // the plugin class must be named that plus ".IXNEBEX".
                        string plugin_name = System.IO.Path.GetFileNameWithoutExtension(files[i]);
                        Type type_to_get = null;

                        try
                        {
                            //load the assembly
                            System.Reflection.AssemblyName assemblyName = new System.Reflection.AssemblyName();
                            assemblyName.CodeBase = files[i];
                            System.Reflection.Assembly assemblyToLoad = System.Reflection.Assembly.Load(assemblyName);

                            if (assemblyToLoad != null)
                            {
                                type_to_get = assemblyToLoad.GetType(plugin_name + ".IXNEBEX");
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // Construction sits outside the load try, so a plugin whose constructor
                        // throws, or which has no parameterless constructor, ends the whole search
                        // through the outer catch.
                        if (type_to_get != null)
                        {
                            //create the interface
                            found_interfaces.Add((IHardwareInterface)Activator.CreateInstance(type_to_get));
                        }
                    }
                }

                return found_interfaces.ToArray();
            }
            catch (Exception ex)
            {
                // Clearing here keeps a partly filled list from being returned as the cache on the
                // next call.
                found_interfaces.Clear();
                throw new System.Exception("FindHardwarePlugins Failed", ex);
            }
        }

        #endregion
    }

}
