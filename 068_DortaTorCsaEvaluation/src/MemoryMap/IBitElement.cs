using System;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Defines general bits behaviour.
    /// </summary>
    public interface IBitElement
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Number of bits in the register.
        /// </summary>
        int Width { get; }

        /// <summary>
        /// Gets the register data.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods",
            Justification = "The name choice is part of the design, and for this case we don't deem our choice confusing.")]
        BigInteger Data { get; set; }

        /// <summary>
        /// Gets the state of the data.
        /// </summary>
        BitElementState State { get; }

        /// <summary>
        /// Get the register data for a given level.
        /// </summary>
        /// <param name="level">The level to read from.</param>
        /// <returns>Returns a large integer that contains the data.</returns>
        BigInteger GetData(DeviceDataLevel level);

        /// <summary>
        /// This event is raised when data changes.
        /// </summary>
        event EventHandler<DeviceDataChangedEventArgs> DataChanged;
    }
}
