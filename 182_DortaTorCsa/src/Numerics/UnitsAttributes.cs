using System;

namespace DortaTor.Csa.Numerics
{
    /// <summary>
    /// Units attributes class that stores full names and abbreviations for each unit
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class UnitsAttributes : Attribute
    {
        /// <summary>
        /// The abbreviation
        /// </summary>
        public string Abbreviation { get; set; } = string.Empty;
    }
}
