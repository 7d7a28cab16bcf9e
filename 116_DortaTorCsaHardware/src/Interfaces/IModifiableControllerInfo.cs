using System.Collections.Generic;

namespace DortaTor.Csa.Hardware.Interfaces
{
    /// <summary>
    /// Provides modification support for <see cref="IControllerInfo" />.
    /// </summary>
    internal interface IModifiableControllerInfo : IControllerInfo
    {
        /// <summary>
        /// Returns the mutable form of the underlying property, <see cref="IControllerInfo.LastLoadedImageFilePath" />.
        /// </summary>
        Dictionary<string, string> ModifiableLastLoadedImageFilePath { get; }

        /// <summary>
        /// Returns the mutable form of the underlying property, <see cref="IControllerInfo.LastLoadedImageVersion" />.
        /// </summary>
        Dictionary<string, string> ModifiableLastLoadedImageVersion { get; }

        /// <summary>
        /// Returns the mutable form of the underlying property, <see cref="IControllerInfo.OverridenImageFilePath" />.
        /// </summary>
        Dictionary<string, string> ModifiableOverridenImageFilePath { get; }
    }
}
