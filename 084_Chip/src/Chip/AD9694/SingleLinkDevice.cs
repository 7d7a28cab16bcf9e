/*
 * Presents one JESD link's channels as a complete capture device by wrapping a parent device.
 * Almost every member forwards to the parent, and the constructor replaces the parent's channel
 * sequence with the given subset. This lets StandardMultiChannelDemuxer work on a single link
 * while settings, capture control and bindings still come from the parent.
 */
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Boards;
using System.Collections.Generic;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Evaluation.Wizard;
using System;
using DortaTor.Csa.Classes;
using Support.PluginExtensions;

namespace Chip.AD9694
{
    public class SingleLinkDevice : ObjectNode<IObjectNode, IObjectNode>, IDataCaptureDevice
    {
        IDataCaptureDevice device;
        IEnumerable<DeviceDataSource> channels;

        public SingleLinkDevice(IDataCaptureDevice device, IEnumerable<DeviceDataSource> channels) 
        {
            this.device = device;
            this.channels = channels;
            // Writes the subset into the parent's shared channel configuration, so afterwards both
            // ChannelConfiguration and the parent see only this link's channels; nothing here
            // restores the earlier sequence.
            this.device.ChannelConfiguration.ChannelSequence = channels;
        }

        /// <summary>
        /// Both the getter and the setter throw, so this wrapper offers no capture error.
        /// </summary>
        public Exception CaptureError { get => throw new Exception("CaptureError not supported!"); set => throw new Exception("CaptureError not supported!"); }

        /// <summary>
        /// Returns the subset passed in, not anything read from the parent.
        /// </summary>
        public IEnumerable<DeviceDataSource> Channels => channels;

        public StandardCaptureParameters GlobalCaptureSettings => device.GlobalCaptureSettings;

        public ChannelCaptureConfiguration ChannelConfiguration => device.ChannelConfiguration;

        public IDataCaptureController CaptureController => device.CaptureController;

        public IDeviceBlock DeviceBlock => device.DeviceBlock;

        public IDeviceParameterCollection Parameters => device.Parameters;

        public DeviceParameterEnableHierarchy EnableHierarchy => device.EnableHierarchy;

        public IDeviceSequenceCollection Sequences => device.Sequences;

        public IWizardCollection Wizards => device.Wizards;

        public DeviceValidationManager ValidationManager => device.ValidationManager;

        public IEnumerable<IDevice> ChildDevices => device.ChildDevices;

        /// <summary>
        /// Passed through function
        /// </summary>
        public void DisableBindings()
        {
            (device as IDeviceExChip).PrivateParameterBindings.DisableBindings();
        }

        /// <summary>
        /// Passed through function
        /// </summary>
        public void EnableBindings()
        {
            (device as IDeviceExChip).PrivateParameterBindings.EnableBindings();
        }

        /// <summary>
        /// Passed through function
        /// </summary>
        /// <param name="captureController"></param>
        public void InitializeCaptureController(IDataCaptureController captureController)
        {
            // Forwarded unchanged; the wrapper keeps no capture state of its own.
            device.InitializeCaptureController(captureController);
        }

        /// <summary>
        /// Passed through function
        /// </summary>
        /// <param name="channels"></param>
        public void InitializeChannels(params DeviceDataSource[] channels)
        {
            device.InitializeChannels(channels);
        }
    }
}
