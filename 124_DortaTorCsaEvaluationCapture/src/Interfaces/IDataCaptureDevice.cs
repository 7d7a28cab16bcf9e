using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Objects;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DortaTor.Csa.Evaluation.Capture.Interfaces
{
    /// <summary>
    /// Interface for discoverable device that contain a data capture controller
    /// </summary>
    public interface IDataCaptureDevice : IDevice, IObjectNode, INotifyCollectionChanged
    {
        /// <summary>
        /// Gets or sets the capture error
        /// </summary>
        [Obsolete ("Use WaitOnCapture instead, it now reliably propagates this error.")]
        Exception CaptureError { get; set; }

        /// <summary>
        /// Gets the channels
        /// </summary>
        IEnumerable<DeviceDataSource> Channels { get; }

        /// <summary>
        /// Gets the global capture settings
        /// </summary>
        StandardCaptureParameters GlobalCaptureSettings { get; }

        /// <summary>
        /// Gets the channel capture configuration
        /// </summary>
        ChannelCaptureConfiguration ChannelConfiguration { get; }

        /// <summary>
        /// Gets the data capture controller
        /// </summary>
        IDataCaptureController CaptureController { get; }

        /// <summary>
        /// Called to initialize the <paramref name="dataCaptureController"/>
        /// with the <c>GlobalCaptureSettings</c> and <c>Channels</c>.
        /// </summary>
        /// <remarks>
        /// This method is called by devices that inherit from this interface after
        /// initializing the <c>CaptureController</c>.
        /// </remarks>
        /// <param name="dataCaptureController">Target capture controller</param>
        void InitializeCaptureController(IDataCaptureController dataCaptureController);

        /// <summary>
        /// Initializes the specified <paramref name="deviceDataSources"/> for use with the device.
        /// </summary>
        /// <param name="deviceDataSources">The target channels</param>
        void InitializeChannels(params DeviceDataSource[] deviceDataSources);
    }
}
