/*
 * Represents the system_config capture chip, an IIOCaptureChip with its own register controller
 * that is hidden from navigation views. It is initialized with an IIO context and exposes a
 * reconfigure_system attribute. It also exposes a ReconfigureSystem event that other code raises
 * through OnReconfigureSystem.
 */
using System;
using System.Linq;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Evaluation.Control;
using Support.IIO.Chips;
using Hardware.IIOSupport.InfoClasses;
using DortaTor.Csa.Evaluation.Boards;
using Support.IIO.Controllers;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using Support.IIO.Models;
using DortaTor.Csa.PluginSupport;

namespace Support.IIO
{
    public class SystemConfig : IIOCaptureChip
    {
        private VirtualParameterSupport parameterSupport;
        private BindingSupport bindingSupport;
        private static readonly string DeviceName = "system_config";
        private static readonly string ReconfigureButtonParameterName = $"reconfigure_system";

        public event EventHandler<EventArgs> ReconfigureSystem;

        public SystemConfig(IAnalyzerFactory factory)
            : base(factory, new IIORegisterController(), DeviceName)
        {
            this.parameterSupport = PluginSupport.GetParameterSupport(this);
            this.bindingSupport = PluginSupport.GetBindingSupport(this);

            this.ModifiableNavigationControl.IsViewAllowed = false;
        }

        /// <summary>
        /// Null when the device's attributes contain no reconfigure_system entry.
        /// </summary>
        public IIOAttributeParameter ReconfigureSystemParameter => this.AttributesInfo.FirstOrDefault(p => p.Name == ReconfigureButtonParameterName);

        /// <summary>
        /// Call after construction: the context is stored first, then the attribute controller is
        /// built from DeviceInfo and the initialization wizard populated.
        /// </summary>
        public void Initialize(IIOContext context)
        {
            this.ContextInformation = context;
            this.AttributeController = new AttributeController(this, DeviceInfo);
            this.PopulateInitializationWizard();
        }

        internal void OnReconfigureSystem()
        {
            // Does nothing when no handler is subscribed.
            ReconfigureSystem?.Invoke(this, EventArgs.Empty);
        }
    }
}
