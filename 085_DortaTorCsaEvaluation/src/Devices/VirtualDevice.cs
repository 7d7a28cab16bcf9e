/*
 * Models a device whose parameter, sequence and wizard collections, enable hierarchy and
 * validation manager are all created in the constructor. Each is exposed through a property that
 * only this class can reassign. ChildDevices starts as an empty sequence, and DeviceBlock is never
 * assigned here, so it stays null. EnableBindings and DisableBindings have empty bodies.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Evaluation.Devices
{
    /// <summary>
    /// This class represents a device.
    /// </summary>
    public class VirtualDevice : ObjectNode<IObjectNode,IObjectNode>, IDevice, INotifyCollectionChanged
    {
        #region Constructors

        public VirtualDevice()
        {
            Parameters = new DeviceParameterCollection();
            // The hierarchy is given this device, so each instance gets its own hierarchy.
            EnableHierarchy = new DeviceParameterEnableHierarchy( this );
            Sequences = new ConfigurableSequenceCollection();
            Wizards     = new WizardCollection();
            ValidationManager = new DeviceValidationManager();
            ChildDevices = Enumerable.Empty<IDevice>();
        }
        #endregion
        
        
        public IDeviceBlock DeviceBlock { get; private set; }
        public IDeviceParameterCollection Parameters { get; private set; }
        public DeviceParameterEnableHierarchy EnableHierarchy { get; private set; }
        public IDeviceSequenceCollection Sequences { get; private set; }

        public IWizardCollection Wizards { get; private set; }
        public DeviceValidationManager ValidationManager { get; private set; }
        public IEnumerable<IDevice> ChildDevices { get; private set; }


        /// <summary>
        /// Both binding hooks have empty bodies, so they can be called in any order.
        /// </summary>
        public void EnableBindings( )
        {
        }

        public void DisableBindings( )
        {
        }

    }
}
