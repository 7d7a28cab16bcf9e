using DortaTor.Csa.Evaluation.Interfaces;
using System;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// Defines a collection of IDeviceParameter objects
    /// </summary>
    public interface IDeviceParameterCollection : IEnumerable<IDeviceParameter>, IDirtyStateProvider
    {
        /// <summary>
        /// Event raised when DeviceData property changes
        /// </summary>
        event EventHandler<DeviceDataChangedEventArgs> ParameterDataChanged;

        /// <summary>
        /// Gets the IDeviceParameter with the supplied unique identifier. Throws an exception
        /// if no match is found.
        /// </summary>
        /// <param name="uniqueId"></param>
        /// <returns></returns>
        IDeviceParameter this[string uniqueId] { get; }

        /// <summary>
        /// Gets the IDeviceParameter with the supplied unique identifier. Throws an exception
        /// if no match is found.
        /// </summary>
        /// <param name="uniqueId"></param>
        /// <returns></returns>
        IDeviceParameter this[string uniqueId, bool ignoreCase] { get; }

        /// <summary>
        /// Attempts to locate the specified parameter.
        /// </summary>
        /// <param name="uniqueId"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        bool TryGetParameter(string uniqueId, out IDeviceParameter parameter);


        /// <summary>
        /// Attempts to locate the specified parameter.
        /// </summary>
        /// <param name="uniqueId"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        bool TryGetParameter(string uniqueId, bool ignoreCase, out IDeviceParameter parameter);
    }
}
