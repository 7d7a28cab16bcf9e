using System;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware.Enumerations;

namespace DortaTor.Csa.Hardware.Interfaces
{
    /// <summary>
    /// Represents a Controller - provides access to common (cross-protocol) functions, interfaces & hardware
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Evaluation.IEvalSystemInfoProvider" />
    /// <seealso cref="DortaTor.Csa.Hardware.Interfaces.IResourceLocker" />
    public interface IController : IEvalSystemInfoProvider, IResourceLocker
    {
        /// <summary>
        /// Occurs when [attachment state changed].
        /// </summary>
        event EventHandler<AttachmentEventArgs> AttachmentStateChanged;

        /// <summary>
        /// Gets the attachment category.
        /// </summary>
        /// <value>The attachment category.</value>
        ControllerAttachmentCategory AttachmentCategory { get; }

        /// <summary>
        /// Gets the state of the attachment.
        /// </summary>
        /// <value>The state of the attachment.</value>
        ControllerAttachmentState AttachmentState { get; }

        /// <summary>
        /// Gets the controller component information.
        /// </summary>
        /// <value>The controller component information.</value>
        IComponentInfo ControllerComponentInfo { get; }

        /// <summary>
        /// Gets the hardware identifier.
        /// </summary>
        /// <value>The hardware identifier.</value>
        string HardwareId { get; }

        /// <summary>
        /// Gets the protocol handler manager.
        /// </summary>
        /// <value>The protocol handler manager.</value>
        IProtocolHandlerManager ProtocolHandlerManager { get; }

        /// <summary>
        /// Gets the Operation Monitor.
        /// </summary>
        /// <value>Operation Monitor.</value>
        IOperationMonitor Status { get; }

        /// <summary>
        /// Gets the system comparer.
        /// </summary>
        /// <value>The system comparer.</value>
        IEvalSystemComparer SystemComparer { get; }

        /// <summary>
        /// Indicates whether the controller should be hidden or not.
        /// </summary>
        /// <value><c>true</c> if this instance is hidden; otherwise, <c>false</c>.</value>
        bool IsHidden { get; }

        /// <summary>
        /// Asks the hardware to light up some visual identifier
        /// </summary>
        void Identify();

        /// <summary>
        /// Tries to get the interface.
        /// </summary>
        /// <typeparam name="T">Interface type</typeparam>
        /// <param name="target">The target.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        bool TryGetInterface<T>(out T target) where T : class;
    }
}
