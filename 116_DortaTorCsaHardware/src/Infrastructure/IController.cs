namespace DortaTor.Csa.Hardware.Infrastructure
{
	using System;
	using DortaTor.Csa.Evaluation;

    /// <summary>
	/// Represents a hardware control machanism that can return a valid <see cref="IProtocolHandlerManager"/>
	/// which can be used for managing the hardware.
	/// </summary>
	public interface IController : IEvalSystemInfoProvider, IResourceLocker
	{
		/// <summary>
        /// Occurs whenever the value of the <see cref="IController.AttachmentState"/> 
        /// changes.
		/// </summary>
		event EventHandler<AttachmentEventArgs> AttachmentStateChanged;

		/// <summary>
		/// Gets a value indicating the evaluation system attachment category of this instance.
		/// </summary>
		ControllerAttachmentCategory AttachmentCategory { get; }

		/// <summary>
		/// Gets a value indicating the evaluation system attachment state of this instance.
		/// </summary>
		ControllerAttachmentState AttachmentState { get; }

        /// <summary>
        /// Gets the traits of the hardware controller device.
        /// </summary>
        IComponentInfo ControllerComponentInfo { get; }

		/// <summary>
		/// Gets the hardware ID for the device or communication port being represented.
		/// </summary>
		string HardwareId { get; }

		/// <summary>
		/// Gets the <see cref="IProtocolHandlerManager"/> instance used to setup clients needed for communication 
		/// with hardware.
		/// </summary>
		IProtocolHandlerManager ProtocolHandlerManager { get; }

		/// <summary>
		/// Gets an object for monitoring the status of the current operation.
		/// </summary>
		IOperationMonitor Status { get; }

		/// <summary>
		/// Gets an object used to compare system components to determine their compatibility with each other.
		/// </summary>
		IEvalSystemComparer SystemComparer { get; }

        /// <summary>
        /// Requests a message be sent to the devices thought to be connected via this controller asking for their
        /// identification, and then correlates the message (if any) received with actual devices such that the 
        /// actual hardware ID can be populated.
        /// </summary>
        void Identify();
		
		/// <summary>
		/// Determines whether the given interface is supported by this instance, and if so return the instance
		/// as the requested type.
		/// </summary>
		/// <typeparam name="T">The interface type being requested.</typeparam>
		/// <param name="target">The variable to populate with the interface reference if it is supported.</param>
		/// <returns><c>true</c> if the instance supports the interface, otherwise <c>false</c>.</returns>
		bool TryGetInterface<T>(out T target)
		where T : class;
	}

    /// <summary>
    /// Defines the categories of controller attachments.
    /// </summary>
    public enum ControllerAttachmentCategory
    {
        /// <summary>
        /// Physical controller or evaluation board is attached via USB cable.
        /// </summary>
        Usb = 0,

        /// <summary>
        /// Controller is virtual and is attached internally to the hosted application.
        /// </summary>
        Virtual = 1,
    }
}
