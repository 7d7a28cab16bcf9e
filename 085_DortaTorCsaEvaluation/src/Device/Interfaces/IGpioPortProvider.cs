/*
 * Exposes an object's ports as a sequence of IGpioPort for callers to enumerate.
 */
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Device.Interfaces
{
    public interface IGpioPortProvider
    {
        IEnumerable<IGpioPort> Ports { get; }
    }
}
