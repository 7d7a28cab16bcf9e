using System.Collections.ObjectModel;

namespace DortaTor.Csa.Hardware.Interfaces
{
    /// <summary>
    /// Defines information shared between the cached and non-cached controllers
    /// </summary>
    public interface IControllerInfo
    {
        /// <summary>
        /// Gets the last loaded image file path.
        /// </summary>
        /// <value>The last loaded image file path.</value>
        ReadOnlyDictionary<string, string> LastLoadedImageFilePath { get; }

        /// <summary>
        /// Gets the last loaded image version.
        /// </summary>
        /// <value>The last loaded image version.</value>
        ReadOnlyDictionary<string, string> LastLoadedImageVersion { get; }

        /// <summary>
        /// Gets the overriden image file path.
        /// </summary>
        /// <value>The overriden image file path.</value>
        ReadOnlyDictionary<string, string> OverridenImageFilePath { get; }
  }
}
