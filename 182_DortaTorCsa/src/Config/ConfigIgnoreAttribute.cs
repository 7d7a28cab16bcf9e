using System;

namespace DortaTor.Csa.Config
{
    /// <summary>
    /// Indicates that the decorated member should be excluded from being handled by IConfigurable.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ConfigIgnoreAttribute : Attribute
    {
    }
}
