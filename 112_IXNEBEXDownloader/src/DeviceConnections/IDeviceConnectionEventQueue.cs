/*
 * Declares the kinds of device connection request, the event data and delegate raised when one is
 * queued, and the queue contract that producers fill and the connection processor drains.
 */
namespace IXNEBEXDownloader.DeviceConnections
{
    public enum DeviceConnectionOperationType { ADD, REMOVE, QUERY_NIVISA };

    public class DeviceConnectionChangedEventArgs
    {
        public DeviceConnectionOperationType ConnectionType { get; set; }
        public string DevicePath { get; set; }
    }

    public delegate void DeviceConnectionChangedEventHandler(object sender, DeviceConnectionChangedEventArgs e);

    internal interface IDeviceConnectionEventQueue
    {

        event DeviceConnectionChangedEventHandler DeviceConnectionChanged;
        void AddArrivedPath(string path);
        void AddDepartPath(string path);
        void AddQueryNiVisa(string path);

        DeviceConnectionAction GetConnectionAction();
        bool HasConnection { get; }

    }
}
