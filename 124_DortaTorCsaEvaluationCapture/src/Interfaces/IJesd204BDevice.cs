using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Objects;
using System.Collections.Specialized;

namespace DortaTor.Csa.Evaluation.Capture.Interfaces
{
    /// <summary>
    /// Interface for a device that exposes JESD204B link settings
    /// </summary>
    public interface IJesd204BDevice : IDevice, IObjectNode, INotifyCollectionChanged
    {
        /// <summary>
        /// Gets the JESD204B settings
        /// </summary>
        StandardJesd204BParameters JESD204BSettings { get; }
    }
}
