using DortaTor.Csa.ThreadSafe;
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// Defines an <see cref="IDeviceParameter"/> that belongs to an
    /// instance of an <see cref="IIndexedDeviceParameterCollection"/>
    /// </summary>
    public interface IIndexedDeviceParameter : IDeviceParameter, IAccessControlledResource
    {
        /// <summary>
        /// Position of this parameter in its indexed collection.
        /// </summary>
        int Index { get; set; }
    }
}
