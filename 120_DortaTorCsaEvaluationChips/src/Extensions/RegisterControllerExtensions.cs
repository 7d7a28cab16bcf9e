using DortaTor.Csa.Config;

namespace DortaTor.Csa.Evaluation.Chips.Extensions
{
    using DortaTor.Csa.Evaluation.Control;
    using DortaTor.Csa.Evaluation.Chips.Attributes;

    /// <summary>
    /// Lookups for capability attributes on register controllers.
    /// </summary>
    public static class RegisterControllerExtensions
    {
        /// <summary>
        /// Get a value indicating whether <see cref="IRegisterController"/> implements VirtualRegisterController extension.
        /// </summary>
        /// <param name="controller">Instance of <see cref="IRegisterController"/> interface.</param>
        /// <returns> 
        /// <see langword="True"/> if implements VirtualRegisterController extension; otherwise <see langword="false"/>.
        /// </returns>
        public static bool IsVirtualRegistersSupported(this IRegisterController controller)
        {
            // Proxy types are stripped first so the attribute is looked up on the real controller
            // class; a null controller throws.
            return (VirtualRegistersSupportedAttribute)System.Attribute.GetCustomAttribute(controller.GetType().StripProxyTypes(), typeof(VirtualRegistersSupportedAttribute)) != null;
        }
    }
}
