using System.Xml.Linq;
using DortaTor.Csa;

namespace DeviceViewDesigner.ViewModels
{
    /// <summary>
    /// A sub-device that a device's extension names (subdevice:SubDevices/subdevice:Device); its own sub-devices
    /// follow from its element.
    /// </summary>
    public class SubDeviceInfo : DeviceInfo
    {
        public SubDeviceInfo(DeviceInfo parent, string name, XElement element)
        {
            parent.AssertNotNull(nameof(parent));
            Parent = parent;
            Service = parent.Service;
            Name = name;
            ExtensionId = parent.ExtensionId + "." + name;
            CreateSubDevices(element);
        }

        public DeviceInfo Parent { get; }
    }
}
