/*
 * Builds an IDeviceBlock from a device model XML element.
 */
using System.Xml.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Interfaces
{
    public interface IDeviceBlockFactory
    {
        IDeviceBlock CreateDeviceBlock(XElement deviceModelElement);
    }
}
