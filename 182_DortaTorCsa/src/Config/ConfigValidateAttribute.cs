using System;

namespace DortaTor.Csa.Config
{
    /// <summary>
    /// Indicates that this property or method in a class is involved with validating configuration parameters.
    /// May provide properties in the future to govern when the method gets called.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class ConfigValidateAttribute : Attribute
    {
    }
}
