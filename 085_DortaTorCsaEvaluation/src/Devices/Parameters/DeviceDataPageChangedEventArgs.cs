namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// Event arguments when device data changes.
    /// </summary>
    public class DeviceDataPageChangedEventArgs : DeviceDataChangedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceDataPageChangedEventArgs"/> class.
        /// </summary>
        public DeviceDataPageChangedEventArgs() : base(new DeviceDataLevel[] { DeviceDataLevel.Software, DeviceDataLevel.Device })
        {
        }
    }
}
