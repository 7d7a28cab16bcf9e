using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Defines an interface for an object that knows how to manage a device parameter level state and data.
    /// </summary>
    public interface IDeviceDataStore
    {
        /// <summary>
        /// Gets the state of the data.
        /// </summary>
        BitElementState State { get; }

        /// <summary>
        /// Gets the register data for a given level.
        /// </summary>
        /// <param name="level">The level to read from.</param>
        /// <returns>Returns a large integer that contains the data.</returns>
        BigInteger GetData(DeviceDataLevel level);

        /// <summary>
        /// Gets the register data for a given level.
        /// </summary>
        /// <param name="level">The level to read from.</param>
        /// <param name="width">The number of bits to read from the register.</param>
        /// <param name="newData">The data.</param>
        /// <returns>Returns a boolean indicating a change or no change on the data stored...used to determine if event should fire.</returns>
        bool SetData(DeviceDataLevel level, int width, BigInteger newData);
    }
}
