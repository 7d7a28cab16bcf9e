/*
 * Builds a list of chip protocol settings by loading the hardware plugin assemblies under a
 * binaries folder and reflecting over their protocol handler types. All the work happens in the
 * constructor. For every public, concrete type that is both a ProtocolHandler and IConfigurable,
 * each configuration name it reports is paired with each of its configurable properties. A
 * temporary AssemblyResolve handler helps load plugin dependencies during the scan and is removed
 * afterwards.
 */
using DortaTor.Csa.Config;
using DortaTor.Csa.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DortaTor.Csa.Hardware.Schemas
{
    /// <summary>
    /// Scans system for chip protocols
    /// </summary>
    public class ChipProtocolSettingsHelper
    {
        /// <summary>
        /// Filled only by the constructor, with one entry per distinct combination of target, name
        /// and type name.
        /// </summary>
        private readonly List<ChipProtocolSetting> settings = new List<ChipProtocolSetting>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ChipProtocolSettingsHelper"/> class.
        /// </summary>
        /// <param name="binariespath">The binaries.</param>
        public ChipProtocolSettingsHelper(string binariespath)
        {
            binariespath.AssertNotNullOrEmpty("binariespath");

            try
            {
                // While this handler is hooked, plugin dependencies are loaded by name through
                // CurrentDomainOnAssemblyResolve; the finally block unhooks it even when the scan
                // throws.
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainOnAssemblyResolve;

                // Every DortaTor.Csa.Hardware.*.dll found in Plugins or its subfolders is scanned.
                // The query is lazy, so files load one at a time inside the loop.
                var assemblies =
                    from f in Directory.GetFiles(Path.Combine(binariespath, @"Plugins"), "DortaTor.Csa.Hardware.*.dll", SearchOption.AllDirectories)
                    select GetAssembly(f);

                // GetAssembly returns null when LoadFrom throws NotSupportedException. Such a file
                // is skipped here.
                foreach (var assembly in assemblies)
                {
                    if (assembly == null)
                    {
                        continue;
                    }

                    // An exception from GetTypes leaves the constructor, but the finally block
                    // still unhooks the resolver.
                    var types = assembly.GetTypes().Where(t => t.IsPublic && !t.IsAbstract && typeof(ProtocolHandler).IsAssignableFrom(t) && typeof(IConfigurable).IsAssignableFrom(t));
                    foreach (var t in types)
                    {
                        foreach (var tname in t.ConfigurationNames())
                        {
                            // A property is skipped when an entry with the same target, name and
                            // type name already exists. Two handlers exposing Bus as the same type
                            // under Spi give one entry, while the same name with a different type
                            // adds a second.
                            foreach (var prop in t.GetConfigurableProperties().Where(prop => !settings.Any(x => x.Targets == tname && x.Name == prop.Key && x.Type == ChipProtocolSetting.GetTypeName(prop.Value.PropertyType))))
                            {
                                settings.Add(new ChipProtocolSetting(tname, prop.Key, prop.Value.PropertyType));
                            }
                        }
                    }
                }
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomainOnAssemblyResolve;
            }
        }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <returns>IEnumerable{ChipProtocolSetting}.</returns>
        public IEnumerable<ChipProtocolSetting> Settings => settings.AsReadOnly();

        /// <summary>
        /// Reuses an assembly already loaded from the same path, compared with EqualsIgnoreCase,
        /// before calling LoadFrom, so a plugin is not loaded twice.
        /// </summary>
        private Assembly GetAssembly(string path)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                try
                {
                    // Location throws NotSupportedException for dynamic assemblies; the empty
                    // catch moves on to the next assembly.
                    if (assembly.Location.EqualsIgnoreCase(path))
                    {
                        return assembly;
                    }
                }
                catch (NotSupportedException)
                {
                }
            }

            // Only NotSupportedException is turned into a null result; any other load error leaves
            // the constructor.
            try
            {
                return Assembly.LoadFrom(path);
            }
            catch (NotSupportedException ex)
            {
                TraceLogger.WriteLine("ChipProtocolSettingsHelper Could not load assembly " + path);
                TraceLogger.WriteLine(ex.ToString());
                return null;
            }
        }

        private Assembly CurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // ReSharper disable once RedundantCatchClause
            // ReSharper disable once CatchAllClause
            try
            {
                // Returning null tells the runtime that this resolver could not supply the
                // assembly, so a failed load falls back to the normal resolution error.
                return Assembly.Load(args.Name);
            }
            catch
            {
                return null;
            }
        }
    }
}
