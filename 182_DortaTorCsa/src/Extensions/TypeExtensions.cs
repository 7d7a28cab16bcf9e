using System;

namespace DortaTor.Csa.Extensions
{
    /// <summary>
    /// Provides extension methods for working with types and reflection.
    /// </summary>
    public static class TypeExtensions
    {
        /// <summary>
        /// Gets the default object instance of the calling type based on it's initializer.
        /// </summary>
        /// <param name="type">Specific object type</param>
        /// <returns>The default instance of the object instantiated</returns>
        public static object GetDefault(this Type type)
        {
            // string is treated as a special case and yields Empty instead of null; other
            // reference types yield null, and value types yield their zeroed instance.
            if (type == typeof(string))
            {
                return string.Empty;
            }

            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}
