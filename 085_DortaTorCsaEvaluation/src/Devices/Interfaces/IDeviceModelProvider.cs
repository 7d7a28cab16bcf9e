/*
 * Supplies a device model and its enable hierarchy, each as an XML element.
 */
using System.Xml.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Interfaces
{
    public interface IDeviceModelProvider
    {
        XElement DeviceModel { get; }
        XElement EnableHierarchy { get; }
    }
}
