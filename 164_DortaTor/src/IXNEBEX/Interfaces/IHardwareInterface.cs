namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// This interface provides a way to connect to a collection of IXNEBEX devices that are represented
    /// by the ILibusbWrapper interface.
    /// </summary>
    public interface IHardwareInterface
    {
        /// <summary>
        /// A friendly name to display to the user, describing the HardwareInterface that this inteface represents.
        /// </summary>
        string FriendlyName { get; }

        /// <summary>
        /// A list of attached devices
        /// </summary>
        IControllerDevice[] AttachedDevices { get; }

        /// <summary>
        /// A list of attached devices specifed by the paths that you want to look at.  To call AttachedDevices is
        /// the same as calling this with a list of all available attached devices.
        /// </summary>
        /// <param name="attachedDevicePaths"></param>
        /// <returns></returns>
        IControllerDevice[] AttachedDevicesFromPaths(string[] attachedDevicePaths);

        /// <summary>
        /// Returns a list of the ControllerDevices that are currently registered with the HardwareInterface
        /// </summary>
        /// <returns></returns>
        IControllerDevice[] GetRegisteredDevices();


        /// <summary>
        /// Ensures that the specified device is registered and ready to be used
        /// </summary>
        IControllerDevice RegisterDevice(string devicePath);

        /// <summary>
        /// Unregisters the specified device since it is no longer being controlled by this application/library
        /// </summary>
        IControllerDevice UnregisterDevice(string devicePath);

        /// <summary>
        /// Unregisters the specified device since it is no longer being controlled by this application/library
        /// </summary>
        IControllerDevice UnregisterDevice(IControllerDevice device);

        /// <summary>
        /// This method provides the client with a way to determine if a device at the path given is supported
        /// in case the device is not a IXNEBEX device which would cause anoter floaing point exception (presumably)
        /// </summary>
        bool IsSupportedDevice(string devicePath);
    }
}
