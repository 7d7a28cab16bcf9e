/*
 * Lets an object be attached to a Net by getting or setting it.
 */
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.Devices.Interfaces
{
    public interface INetConnector
    {
        Net Net { get; set; }
    }
}
