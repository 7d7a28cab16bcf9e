using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Config;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa
{
    /// <summary>
    /// Contains extensions and helper methods to component names.
    /// </summary>
    public static class ComponentNameExtensions
    {
        #region Static Fields

        /// <summary>
        /// Prefixes of types to remove when calculating component name.
        /// </summary>
        private static readonly string[] IgnorePrefixes = { "DortaTor.Csa.", "Transactions." };

        /// <summary>
        /// Suffixes of types to remove when calculating component name.
        /// </summary>
        private static readonly string[] IgnoreSuffixes = { "Transaction", "Handler" };

        #endregion

        #region Public Properties

        // From a given object, get it's type. Then run everything through extensions defined
        /// <summary>
        /// Gets a consistent component name from an object, given its runtime type.
        /// </summary>
        /// <param name="instance">An instance of an object to get a component name for.</param>
        /// <returns>The component name of an object, given its runtime type.</returns>
        public static string ComponentName(this object instance) => instance.GetType().ComponentName();

        /// <summary>
        /// Finds all configuration names under which this type could exist.
        /// </summary>
        /// <param name="instance">The object to query for its configuration names.</param>
        /// <returns>All configuration names for this type ordered first by any prefixing <see cref="ContextNameAttribute"/>, the name of the class,
        /// followed by interface names.</returns>
        public static IEnumerable<string> ConfigurationNames(this IConfigurable instance) => instance.GetType().ConfigurationNames();

        /// <summary>
        /// Gets a consistent component name from a type.
        /// </summary>
        /// <param name="type">The type to get a component name for.</param>
        /// <returns>The component name of a type.</returns>
        /// <remarks>Values are calculated as follows:
        /// "Transaction" suffix removed (unless type is in Support.Transactions namespace<cr/>
        /// "I" prefix removed (for interfaces)<cr/>
        /// "Handler" suffix removed<cr/>
        /// Any prefix in <see cref="IgnorePrefixes"/> removed (for namespace combining)<cr/>
        /// Any text before "`" removed (For generics without saying how many type arguments - e.g. typeof(List&lt;string&gt;) becomes List not List`1).
        /// </remarks>
        public static string ComponentName(this Type type)
        {
            // Stripping comes first so that every later check, including the ContextTransaction
            // test, sees the stripped type.
            type = type.StripProxyTypes();

            // ContextTransaction types and their subclasses skip all namespace handling below and
            // use ContextComponentName instead.
            if(typeof(ContextTransaction).IsAssignableFrom(type))
            {
                return type.ContextComponentName();
            }

            // Appending "`" ensures IndexOf always finds one, so Substring never gets -1. "List`1"
            // gives "List" and "Pump`" gives "Pump".
            var typeNameNormalized = type.Name + '`';
            typeNameNormalized = typeNameNormalized.Substring(0, typeNameNormalized.IndexOfOrdinal("`"));
            // A type with no namespace gives a name that starts with ".".
            var fullName = "{0}.{1}".FormatCurrent(type.Namespace, typeNameNormalized);

            // Prefixes are tried in array order and each is removed at most once.
            // "DortaTor.Csa.Transactions.PumpTransaction" loses both and becomes
            // "PumpTransaction".
            foreach(var prefix in IgnorePrefixes)
            {
                if(fullName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    fullName = fullName.Substring(prefix.Length);
                }
            }

            // Under Support.Transactions only the last segment is kept:
            // "Support.Transactions.Sub.Foo" becomes "Support.Transactions.Foo".
            if(fullName.StartsWithOrdinal("Support.Transactions.", true))
            {
                var typeName = fullName.Split('.').Last();
                fullName = "Support.Transactions." + typeName;
            }
            else
            {
                // A ".Transactions." segment in the middle is collapsed:
                // "Pumps.Transactions.Start" becomes "Pumps.Start".
                fullName = fullName.Replace(".Transactions.", ".");
            }

            // Suffix trimming also applies to the Support.Transactions branch, so
            // "Support.Transactions.FooTransaction" becomes "Support.Transactions.Foo".
            return fullName.TrimSuffixes();
        }

        /// <summary>
        /// Finds all configuration names under which this type could exist.
        /// </summary>
        /// <param name="type">A type to query for its configuration names.</param>
        /// <returns>All configuration names for this type ordered first by any prefixing <see cref="ContextNameAttribute"/>, the name of the class,
        /// followed by interface names.</returns>
        public static IEnumerable<string> ConfigurationNames(this Type type)
        {
            type = type.StripProxyTypes();

            // Only interfaces that themselves extend IConfigurable count, so IConfigurable itself
            // is not listed. The query is deferred.
            var names = from t in type.GetInterfaces()
                        where t.GetInterfaces().Contains(typeof(IConfigurable))
                        select t.Name.TrimPrefixes().TrimSuffixes();

            // The resulting order is interface names, then the type's own name (interfaces only),
            // then attribute names. Duplicates are removed ignoring case.
            if(type.IsInterface)
            {
                names = names.Union(new[] { type.Name.TrimPrefixes().TrimSuffixes() }, StringComparer.OrdinalIgnoreCase);
            }

            // Still deferred: the interface and attribute lookups run again each time the result
            // is enumerated.
            names = names.Union((from att in type.GetCustomAttributes(false).OfType<ContextNameAttribute>()
                                 select att.Name), StringComparer.OrdinalIgnoreCase);
            return names;
        }

        /// <summary>
        /// Finds the configuration name from a type, if its configuration name has been specified.
        /// </summary>
        /// <param name="type">A type to query for its configuration name.</param>
        /// <returns>The <see cref="ContextNameAttribute"/> name of a prefix on the type, if one exists.</returns>
        public static string? ConfigurationName(this Type type)
        {
            type = type.StripProxyTypes();

            // Interfaces return their trimmed name without looking at attributes.
            if(type.IsInterface)
            {
                return type.Name.TrimPrefixes().TrimSuffixes();
            }

            // Returns null when a class has no ContextNameAttribute.
            return (from att in type.GetCustomAttributes(false).OfType<ContextNameAttribute>()
                    select att.Name).FirstOrDefault();
        }

        /// <summary>
        /// Gets a consistent component name from a <see cref="ContextTransaction"/> type.
        /// </summary>
        /// <param name="type">The <see cref="ContextTransaction"/> type to get a component name for.</param>
        /// <returns>The component name of a context transaction type.</returns>
        /// <remarks>Values are calculated as follows:<cr/>
        /// "Transaction" suffix removed (unless type is in Support.Transactions namespace)<cr/>
        /// "I" prefix removed (for interfaces)<cr/>
        /// "Handler" suffix removed<cr/>
        /// For generics, everything after and including "`" removed.
        /// </remarks>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "Reviewed")]
        public static string ContextComponentName(this Type type)
        {
            // A non-blank attribute name is returned exactly as written. A blank one falls back to
            // the type name.
            var contextName = (from att in type.GetCustomAttributes(false).OfType<ContextNameAttribute>()
                               select att.Name).FirstOrDefault();
            if(!string.IsNullOrWhiteSpace(contextName))
            {
                return contextName;
            }

            var name = type.Name + '`';
            name = name.Substring(0, name.IndexOfOrdinal("`"));
            return (type.IsInterface ? name.TrimPrefixes() : name).TrimSuffixes();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Removes normally prefixed characters such as the interface "I" prefix.
        /// </summary>
        /// <param name="name">The name to clean.</param>
        /// <returns>The cleaned name.</returns>
        private static string TrimPrefixes(this string name)
        {
            // Only the first character is checked, case-sensitively, and it is removed once:
            // "IIPump" becomes "IPump".
            return name.StartsWith("I", StringComparison.Ordinal) ? name.Substring(1) : name;
        }

        /// <summary>
        /// Removes normally suffixed segments such as "Handler" from a string.
        /// </summary>
        /// <param name="name">The name to clean.</param>
        /// <returns>The cleaned name.</returns>
        private static string TrimSuffixes(this string? name)
        {
            // Suffixes are checked in order, each once. "FooHandlerTransaction" becomes "Foo", but
            // "FooTransactionHandler" becomes "FooTransaction".
            foreach(var suffix in IgnoreSuffixes)
            {
                if(name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                {
                    name = name.Substring(0, name.Length - suffix.Length);
                }
            }

            return name;
        }

        #endregion
    }
}
