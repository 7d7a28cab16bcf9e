namespace DortaTor.Csa.Hardware.Infrastructure
{
	using System;

	/// <summary>
	/// Defines the USB device attachment status callback function. Uses the
	/// DBT_DEVICEARRIVAL event code matching the device interface class GUID.
	/// </summary>
	/// <param name="deviceInstancePath">The system generated device instance path.</param>
	/// <param name="state">Indication of whether device is attached or detached.</param>
	public delegate void UsbAttachmentEvent(string deviceInstancePath, ControllerAttachmentState state);

	/// <summary>
	/// For distribution only - Represents a device used for registering USB device attachment 
	/// state change events. Please note that Windows will generate both Attached and Detached 
	/// events under certain conditions, such as when a USB port has a big surge in power at 
	/// startup, or the power distribution circuit gets too hot. Applications should detect
	/// these spurious events and retry.
	/// </summary>
	public interface IUsbAttachmentNotifier
	{
		/// <summary>
		/// Registers for USB device attachment change events for a specified device.
		/// </summary>
		/// <param name="deviceClass">Device class for which we want to receive events.</param>
		/// <param name="handler">The callback function which will be called once the event occurs.</param>
		void Register(Guid deviceClass, UsbAttachmentEvent handler);

		/// <summary>
		/// Deregisters from USB device change events.
		/// </summary>
		/// <param name="deviceClass">Device class for which we no longer want to receive events.</param>
		/// <param name="handler">The previously registered callback function.</param>
		void Deregister(Guid deviceClass, UsbAttachmentEvent handler);
	}
}
