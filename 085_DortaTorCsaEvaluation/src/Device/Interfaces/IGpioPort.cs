using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.ThreadSafe;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Device.Interfaces
{
    /// <summary>
    /// Represents a port on the device having a width > 1
    /// </summary>
    public interface IGpioPort : IDeviceParameter<BigInteger>, ICloneable
    {        
        /// <summary>
        /// Name and UniqueId identify the port; Index is its position on the parent device.
        /// </summary>
        string Name { get; }
        string UniqueId { get; }

        int Index { get; }
        /// <summary>
        /// Number of pins in the port; the interface summary states it is greater than 1.
        /// </summary>
        int Width { get; }

        /// <summary>
        /// Per-pin direction bits packed into one BigInteger, one bit for each pin.
        /// </summary>
        BigInteger Direction { get; set; }
        /// <summary>
        /// Per-pin data bits packed the same way as Direction.
        /// </summary>
        BigInteger Data { get; set; }

        IDevice Parent { get; }
        /// <summary>
        /// Parent is the owning device; IsPassthrough marks a port that passes signals through.
        /// </summary>
        bool IsPassthrough { get; }

        /// <summary>
        /// Device parameters that belong to this port.
        /// </summary>
        IDeviceParameterCollection PortParameters { get; }

        /// <summary>
        /// The pins of this port as boolean parameters, split into outputs and inputs.
        /// </summary>
        IEnumerable<IDeviceParameter<bool>> OutputPins { get; }
        IEnumerable<IDeviceParameter<bool>> InputPins { get; }

        /// <summary>
        /// The Ports on one device may be mapped to ports on another
        /// </summary>
        IEnumerable<IGpioPort> MappedSourcePorts { get; }

        /// <summary>
        /// The "root" ports that are ultimately the source of this port. If a port is sourced from
        /// a sub-device, all of the IGpioPorts in the path between this port and the
        /// topmost device's port will be returned.
        /// </summary>
        IEnumerable<IGpioPort> MappedSourcePortRoots { get; }

        /// <summary>
        /// Checks the bindings and creates a binding (source -> target) for the device parameters
        /// for the pins
        /// </summary>
        /// <param name="source">The unsynced port whose device params are the source of the binding operation</param>
        /// <param name="sourcePinName">Name portion of the unique ID to use to find the source parameters (ex: "a" of "a&lt;x&gt;")</param>
        /// <param name="targetPinName">Name portion of the unique ID to use to find the target parameters (ex: "t" of "t&lt;x&gt;")</param>
        void CheckAndCreatePinBindings(IGpioPort source, string sourcePinName, string targetPinName);

        /// <summary>
        /// For the device parameters of the pins of this port, removes their bindings
        /// </summary>
        void ClearPinBindings();

        /// <summary>
        /// Enables the bindings on the pins for this port
        /// </summary>
        [Obsolete("Use the IDeviceParameterManagement interface to access an IBindingsManager instead")]
        void EnableBindings();


        /// <summary>
        /// Disables the bindings on the pins for this port        
        /// </summary>
        [Obsolete("Use the IDeviceParameterManagement interface to access an IBindingsManager instead")]
        void DisableBindings();

        /// <summary>
        /// Sync's the port pin's device parameters to the supplied device parameters.
        ///
        /// Enabled = T, Disabled = F
        /// </summary>
        /// <param name="pinsToSync">The pins to move their bits from F -> T if they are marked enabled for this side </param>
        void Sync(IEnumerable<IDeviceParameter> pinsToSync);
    }

}
