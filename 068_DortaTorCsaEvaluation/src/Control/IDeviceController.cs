using System;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// Defines an interface for all device controllers.
    /// </summary>
    public interface IDeviceController
    {
        /// <summary>
        /// Occurs when the device access changes.
        /// </summary>
        event EventHandler AccessChanged;

        /// <summary>
        /// Gets the device access.
        /// </summary>
        DeviceControllerAccess Access { get; }
    }
}
