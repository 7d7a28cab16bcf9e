using System;
using DortaTor.IXNEBEX.Interfaces.Enumerations;

namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// A delegate that defines the event when the SynchronizationMode property changes.
    /// </summary>
    /// <param name="newMode">The new mode of synchronization</param>
    public delegate void SynchronizationModeEventHandler(SynchronizationMode newMode);

    /// <summary>
    /// This interface provides definition for any hardware piece of IXNEBEX hardware.
    /// Using the underlying implementation, this interface also defines a common
    /// control interface, whose properties and methods are available to the FPGA
    /// image that defines the IXNEBEX hardware's functionality.
    /// </summary>
    public interface IDPGControllerDevice : IControllerDevice, IDisposable
    {

        /// <summary>
        /// Description:  This event is fired whenever the value of the SynchronizationMode property changes in value.
        /// </summary>
        event SynchronizationModeEventHandler SynchronizationModeChanged;

        /// <summary>
        /// Description:  The mode of synchronization for the IXNEBEX Controler
        /// </summary>
        SynchronizationMode SynchronizationMode { get; }

        /// <summary>
        /// The Idle pattern for pattern playback
        /// </summary>
        IHardwareIdlePattern IdlePattern { get; }

    }
}
