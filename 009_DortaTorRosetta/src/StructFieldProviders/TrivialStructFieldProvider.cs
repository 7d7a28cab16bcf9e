using DortaTor.Rosetta.Core;
using System;
using System.Reflection;

namespace DortaTor.Rosetta.StructFieldProviders
{
    /// <summary>
    /// Returns a struct's public fields.
    /// </summary>
    public class TrivialStructFieldProvider : IStructFieldProvider
    {
        /// <summary>
        /// Returns an objects fields, or an array of zero if is not a valid
        /// structure.
        /// </summary>
        /// <param name="obj">Object to query.</param>
        /// <returns>
        /// The fields of the object, or a zero length array if not a valid
        /// struct.
        /// </returns>
        public FieldInfo[] FieldEnumerator(object obj)
        {
            // Strings are treated as having no fields, whatever reflection reports.
            if (obj is string)
                return Array.Empty<FieldInfo>();
            // A null object yields an empty array.
            return obj?.GetType().GetMutableFields() ?? Array.Empty<FieldInfo>();
        }

        public FieldInfo[] FieldEnumerator(System.Type type)
        {
            if (type == typeof(string))
                return Array.Empty<FieldInfo>();
            // Only public instance fields, including inherited ones; static and non-public fields
            // are left out.
            return type.GetMutableFields();
        }
    }
}
