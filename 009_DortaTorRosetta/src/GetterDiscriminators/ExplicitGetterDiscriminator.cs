using DortaTor.Rosetta.Core;
using System.Reflection;

namespace DortaTor.Rosetta.GetterDiscriminators
{
    /// <summary>
    /// This scheme doesn't depend on the 'TryGetDataOffset' style of method signatures, hence it is
    /// called explicit rather than pattern.  Methods names with "Get", "Inspect" or "Read" (or their
    /// lower-case "_get", "_inspect" and "_read" forms) as substrings are automatically identified as getters.
    /// NOTE: This scheme assumes that "Read???" methods are intended for Getters, and not models of a physical
    /// device.  As such if in an SDK a model file has a "Read???" that is actually read data from the hardware in
    /// any way, this may cause an issue and an unexpected naming scheme
    /// </summary>
    public class ExplicitGetterDiscriminator : IGetterDiscriminator
    {
        /// <summary>
        /// Case-sensitive substring test on the method name only; the parameter is ignored, so
        /// every parameter of a matching method counts.
        /// </summary>
        public bool IsGetter(MethodInfo method, ParameterInfo parameter) => method.Name.Contains("Get") || method.Name.Contains("Inspect") || method.Name.Contains("Read")
            || method.Name.Contains("_get") || method.Name.Contains("_inspect") || method.Name.Contains("_read");
    }
}
