/*
 * Exposes device parameters as string-keyed pairs, so callers can enumerate each key with its
 * parameter.
 */
using DortaTor.Csa.Evaluation.Devices.Parameters;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Devices
{
    public interface IDeviceParameterProvider
    {
        IEnumerable<KeyValuePair<string, IDeviceParameter>> AvailableDeviceParameters { get; }
    }
}
