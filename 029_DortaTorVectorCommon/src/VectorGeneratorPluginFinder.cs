/*
 * Collects vector-generator plugins by scanning one folder for DLLs named
 * DortaTor.Vector.Generator.*.dll, loading each and creating an instance of every exported type
 * that implements IVectorGeneratorInterface through its parameterless constructor. The
 * parameterless overload takes the folder from a registry value, falling back to the folder of
 * this assembly. A file or type that fails to load or construct is skipped without notice; only a
 * failure to list the folder surfaces, wrapped in a new exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Win32;
using System.Reflection;

namespace DortaTor.Vector.Common
{
    public class VectorGeneratorPluginFinder: IFindVectorGeneratorPlugins
    {
        public IVectorGeneratorInterface[] FindPlugins()
        {
            string SearchPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // Registry.GetValue returns the given default when the value is missing but null when
            // the key itself is missing, so the ?? covers that second case.
            string LibPath = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\DortaTor\IXNEBEX\", "Path", SearchPath) ?? SearchPath;
            return FindPlugins(LibPath);    
        }

        public IVectorGeneratorInterface[] FindPlugins(string SearchPath)
        {
            try
            {
                List<IVectorGeneratorInterface> Plugins = new List<IVectorGeneratorInterface>();
                string[] Files = System.IO.Directory.GetFiles(SearchPath, "DortaTor.Vector.Generator.*.dll");
                for (int i = 0; i < Files.Length; i++)
                {

                    // File name without folder and ".dll", e.g.
                    // "C:\x\DortaTor.Vector.Generator.Sine.dll" gives
                    // "DortaTor.Vector.Generator.Sine".
                    string ShortName = Files[i].Substring(Files[i].LastIndexOf("\\") + 1, Files[i].IndexOf(".dll") - Files[i].LastIndexOf("\\") - 1);
                    // Use Codebase not Location to load the dll - otherwise it sticks around and can't be updated
                    try
                    {
                        AssemblyName dll = new AssemblyName();
                        dll.CodeBase = Files[i];
                        Assembly SelectedPlugin = Assembly.Load(dll);

                        if (SelectedPlugin != null)
                        {
                            System.Type[] PluginTypes = SelectedPlugin.GetExportedTypes();
                            foreach (Type T in PluginTypes)
                            {
                                try
                                {
                                    // GetInterfaces also lists interfaces inherited from base
                                    // types, so subclasses of a plugin count too.
                                    if (T.GetInterfaces().Contains(typeof(IVectorGeneratorInterface)))
                                    {
                                        // Types without a public parameterless constructor, or
                                        // abstract ones, throw here and are simply left out of the
                                        // result.
                                        Plugins.Add((IVectorGeneratorInterface)Activator.CreateInstance(T));
                                    }
                                }
                                catch (MissingMethodException)
                                {
                                }
                                catch
                                {
                                }
                            }

                        }
                    }
                    catch (Exception)
                    {
                    }

                }
                // Returns an empty array if no matching file or type was found.
                return Plugins.ToArray();
            }
            catch (Exception Ex)
            {
                // Keeps the original error, such as a missing folder, as the inner exception.
                throw new Exception("FindVectorGeneratorPlugins Failed", Ex);
            }
        }

    }
}
