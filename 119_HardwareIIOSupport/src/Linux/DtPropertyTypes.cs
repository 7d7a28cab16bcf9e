namespace Hardware.IIOSupport.Linux
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// linux device type enum
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1602:Enumeration items should be documented", Justification = "Self explanatory")]
    public enum DtPropertyTypes
    {
        /// <summary>
        /// The hex
        /// </summary>
        Hex,

        /// <summary>
        /// The decimal
        /// </summary>
        Decimal,

        /// <summary>
        /// The string
        /// </summary>
        String,

        /// <summary>
        /// The boolean
        /// </summary>
        Boolean
    }
}
