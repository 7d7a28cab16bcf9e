using System;

namespace DortaTor.Csa.Numerics
{
    /// <summary>
    /// Indicates that the type has a custom converter, and can be used by reflection to locate the appropriate converter
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    public sealed class CustomStringConverterAttribute : Attribute
    {
        private readonly string formatType;

        /// <summary>
        /// All properties that are needed to construct a Custom String
        /// </summary>
        /// <param name="hasCustomStringConverterImplementation"></param>
        /// <param name="customConverterName"></param>
        /// <param name="formatType"></param>
        public CustomStringConverterAttribute(bool hasCustomStringConverterImplementation, string customConverterName, string formatType)
        {
            // The arguments are stored as given, and nothing checks that the named converter
            // exists. AllowMultiple lets one type carry several of these attributes.
            HasCustomStringConverterImplementation = hasCustomStringConverterImplementation;
            CustomConverterName = customConverterName;
            this.formatType = formatType;
        }

        /// <summary>
        /// Does the custom converter name exist?
        /// </summary>
        public bool HasCustomStringConverterImplementation { get; }

        /// <summary>
        /// Gets the custom converter name
        /// </summary>
        public string CustomConverterName { get; }
    }
}
