/*
 * Describes a device as an object node that raises collection-change notifications and brings
 * together its block diagram, parameters, enable hierarchy, sequences, wizards, validation manager
 * and child devices.
 */
using DortaTor.Csa.Objects;
using DortaTor.Csa.Evaluation.Device.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DortaTor.Csa.Evaluation.Devices.Interfaces
{
    public interface IDevice : IObjectNode, INotifyCollectionChanged
    {
        IDeviceBlock DeviceBlock { get; }
        IDeviceParameterCollection Parameters { get; }
        DeviceParameterEnableHierarchy EnableHierarchy { get; }
        IDeviceSequenceCollection Sequences { get; }

        /// <summary>
        /// Fully qualified because the Wizard namespace is not among this file's using directives.
        /// </summary>
        DortaTor.Csa.Evaluation.Wizard.IWizardCollection Wizards { get; }

        DeviceValidationManager ValidationManager { get; }

        /// <summary>
        /// Gets a collection of the child devices (aka Devices below this on the VirtualDesign)
        /// </summary>
        IEnumerable<IDevice> ChildDevices { get; }

        /// <summary>
        /// EnableBindings and DisableBindings form a pair that implementers still expose directly
        /// on the device.
        /// </summary>
        [Obsolete("Use the IDeviceParameterManagement inteface to access an IBindingsManager instead")]
        void EnableBindings();

        [Obsolete("Use the IDeviceParameterManagement inteface to access an IBindingsManager instead")]
        void DisableBindings();
    }
}
