using DortaTor.Csa.Objects;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using System.Collections.Specialized;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Interfaces
{
    /// <summary>
    /// A device can have child "devices" embedded within it, called
    /// "Sub Devices". Sub devices embedded in the main device implement
    /// ISubDeviceNode.
    /// </summary>
    public interface ISubDeviceNode : IObjectNode,
        INotifyCollectionChanged, IDevice
    {
        /// <summary>
        /// Name of this sub device within its parent device.
        /// </summary>
        string SubDeviceName { get; set; }

        /// <summary>
        /// Path to the device model this sub device is built from.
        /// </summary>
        string DeviceModelPath { get; set; }

        /// <summary>
        /// Id of this sub device's wizard; InheritParentWizard tells whether the parent's wizards
        /// are used instead.
        /// </summary>
        string WizardId { get; set; }

        /// <summary>
        /// Determines if this device should just get its wizards collection
        /// from its parent
        /// </summary>
        bool InheritParentWizard { get; set; }
    }
}
