// ReSharper disable once CheckNamespace
namespace DortaTor.Csa.UI
{
    using System;

    using DortaTor.Csa.Numerics;

    /// <summary>
    /// The WidgetAttributes class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class WidgetAttributes : Attribute
    {
        /// <summary>
        /// Gets or sets the default units.
        /// </summary>
        public Units DefaultUnits { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this can format decimals.
        /// </summary>
        public bool CanFormatDecimals { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this can coerce si prefixes.
        /// </summary>
        public bool CanCoerceSiPrefixes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this allows specified units.
        /// </summary>
        public bool AllowsSpecifiedUnits { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this allows specified unit Si prefixes.
        /// </summary>
        public bool AllowsSpecifiedUnitPrefixes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this allows engineering notation.
        /// </summary>
        public bool AllowsEngineeringNotation { get; set; }
    }
}
