using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DortaTor.Rosetta
{
    public static class TypeExtensions
    {
        /// <summary>
        /// Gets all assemblies reference by a specified type or enumeration of
        /// types.
        /// </summary>
        /// <param name="types">Types to search.</param>
        /// <param name="loadedAssemblies">Assemblies to search.</param>
        /// <returns>
        /// An enumeration of matching assemblies, including the passed in type
        /// assemblies.
        /// </returns>
        /// <remarks>
        /// Only for non-system references.
        /// </remarks>
        public static IEnumerable<Assembly> GetAllAssembliesWithDependencies(this IEnumerable<Type> types, IEnumerable<Assembly> loadedAssemblies = null)
        {
            // Defaults to the assemblies loaded in the current AppDomain.
            if (loadedAssemblies == null)
                loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();

            var found = new HashSet<Assembly>();
            // ToDictionary throws ArgumentException if two given assemblies share a FullName.
            var assembliesPerName = loadedAssemblies.ToDictionary(a => a.FullName, a => a);
            // Depth-first walk starting from each type's own assembly; repeats in the input are
            // harmless.
            Stack<Assembly> assemblies = new Stack<Assembly>(types.Select(t => t.Assembly));
            while (assemblies.Count > 0)
            {
                var currentAssembly = assemblies.Pop();
                // The found set stops cycles between assemblies that reference each other.
                if (found.Contains(currentAssembly))
                    continue;

                found.Add(currentAssembly);
                foreach (var referencedAssembly in currentAssembly.GetReferencedAssemblies())
                {
                    Assembly depAssembly = null;
                    if (!assembliesPerName.TryGetValue(referencedAssembly.FullName, out depAssembly))
                    {
                        try
                        {
                            // References not already in the given set are loaded, which adds them
                            // to the AppDomain as a side effect.
                            depAssembly = Assembly.Load(referencedAssembly);
                        }
                        catch (Exception)
                        {
                            // A reference that fails to load is skipped, and its own dependencies
                            // are never walked.
                            continue;
                        }
                    }
                    if (depAssembly != null && !found.Contains(depAssembly))
                        assemblies.Push(depAssembly);
                }
            }

            return found;
        }

        /// <summary>
        /// Gets all assemblies reference by a specified type.
        /// </summary>
        /// <param name="type">Type to search.</param>
        /// <param name="loadedAssemblies">Assemblies to search.</param>
        /// <returns>
        /// An enumeration of matching assemblies, including the passed in type
        /// assemblies.
        /// </returns>
        /// <remarks>
        /// Only for non-system references.
        /// </remarks>
        public static IEnumerable<Assembly> GetAllAssembliesWithDependencies(this Type type, IEnumerable<Assembly> loadedAssemblies = null)
        {
            // Wraps the single type so both overloads share one walk.
            return GetAllAssembliesWithDependencies(new[] { type }, loadedAssemblies);
        }

        /// <summary>
        /// returns true if the assembly refers to a microsoft C# SDK. useful
        /// for filtering out the base framework assemblies.
        /// </summary>
        public static bool IsSystemAssembly(this Assembly assembly)
        {
            if (assembly == null)
                return false;

            // The "." and "," pairs match the exact name "System" (full name "System,
            // Version=...") or dotted sub-names, without matching a name like "SystemX"; the
            // remaining prefixes match any continuation.
            return
                assembly.FullName.StartsWith("System.") ||
                assembly.FullName.StartsWith("System,") ||
                assembly.FullName.StartsWith("Microsoft.") ||
                assembly.FullName.StartsWith("Microsoft,") ||
                assembly.FullName.StartsWith("mscorlib.") ||
                assembly.FullName.StartsWith("mscorlib,") ||
                assembly.FullName.StartsWith("netstandard") ||
                assembly.FullName.StartsWith("Anonymously Hosted DynamicMethods Assembly") ||
                assembly.FullName.StartsWith("SMDiagnostics") ||
                assembly.FullName.StartsWith("Accessibility");
        }

        /// <summary>
        /// Transforms a methods parameter type into a non-ref type if it is a
        /// ref type.  Useful for getting the underlying type associated with
        /// out and ref parameters.
        /// </summary>
        /// <param name="parameterInfo">Parameter info.</param>
        /// <returns>A non-ref type.</returns>
        public static System.Type ParameterTypeNotByRef(this ParameterInfo parameterInfo)
        {
            // A null parameter gives null; a ref or out int parameter gives int.
            var type = parameterInfo?.ParameterType;
            if (type != null && type.IsByRef)
                type = type.GetElementType();
            return type;
        }

        public static IEnumerable<Type> GetTypeHierarchy(this Type type)
        {
            // Stops before object, so object is never yielded; an interface yields only itself.
            // Evaluated lazily.
            while (type != null && type != typeof(object))
            {
                yield return type;
                type = type.BaseType;
            }
        }

        /// <summary>
        /// Returns the fields of a type that are improperly encapsulated.
        /// </summary>
        public static FieldInfo[] GetMutableFields(this Type type) => type.GetFields(BindingFlags.Instance | BindingFlags.Public);
    }
}
