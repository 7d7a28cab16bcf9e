using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Objects;
using DortaTor.Csa.ThreadSafe;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// Abstraction of the lowest communications operations with a device using only <see cref="IRegister"/> type.
    /// </summary>
    public interface IRegisterController : IDeviceController
    {
        /// <summary>
        /// Gets and sets the parent of the controller.
        /// </summary>
        IObjectNode Parent { get; set; }

        /// <summary>
        /// Reads values for each <see cref="IRegister"/> from a device.
        /// </summary>
        /// <param name="registers">Registers to read values for.</param>
        /// <returns>
        /// An array of values where the element with index [i] corresponds to the data read for the register[i].
        /// </returns>
        BigInteger[] ReadRegisters(params IRegister[] registers);

        /// <summary>
        /// Writes values given for each <see cref="IRegister"/> to a device.
        /// </summary>
        /// <param name="registers">All registers to write.</param>
        void WriteRegisters(params IRegister[] registers);
    }

    /// <summary>
    /// Adds the ability to explicitly read and write register values with access to device-only value (regardless of any cache).
    /// </summary>
    public interface IRegisterMapController : IDeviceController
    {
        /// <summary>
        /// Gets whether this controller accepts accesses the memory map does not define.
        /// </summary>
        bool AllowsUnknownAccess { get; }

        /// <summary>
        /// Gets the lower-level controller that performs the device transfers for this map
        /// controller.
        /// </summary>
        IRegisterController WrappedController { get; }

        /// <summary>
        /// Read a register value from the device.
        /// </summary>
        /// <param name="address">Address offset of the register.</param>
        /// <param name="deviceOnly">Determines if the device should be directly accessed.</param>
        /// <returns>Returns the unsigned value.</returns>
        BigInteger ReadRegister(int address, bool deviceOnly);

        /// <summary>
        /// Read a register value from the device.
        /// </summary>
        /// <param name="register">The register to read data over.</param>
        /// <param name="deviceOnly">Determines if the device should be directly accessed.</param>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "register",
            Justification = "'Range' properly denotes class type.")]
        void ReadRegister(IRegister register, bool deviceOnly);

        /// <summary>
        /// Reads a collection of registers' values from device.
        /// </summary>
        /// <param name="registers">Registers to read values for.</param>
        /// <param name="deviceOnly">True to read definitive values from device, otherwise the cache or simulator interface may be used to provide a guess for the value.</param>
        void ReadRegisters(IEnumerable<IRegister> registers, bool deviceOnly);

        /// <summary>
        /// Write a register value to the device.
        /// </summary>
        /// <param name="address">Address offset of the register.</param>
        /// <param name="data">The data value to be written.</param>
        void WriteRegister(int address, BigInteger data);

        /// <summary>
        /// Write a register value to the device.
        /// </summary>
        /// <param name="register">The register to write data to.</param>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "register",
            Justification = "'Range' properly denotes class type.")]
        void WriteRegister(IRegister register);

        /// <summary>
        /// Writes a collection of register values to the device.
        /// </summary>
        /// <param name="registers">Registers to write values for.</param>
        void WriteRegisters(IEnumerable<IRegister> registers);
    }
}
