namespace IXNEBEXDownloader.DeviceConnections
{
    /// <summary>
    /// One queued connection change: what happened and the device path it happened to.
    /// </summary>
    internal class DeviceConnectionAction
    {
        public DeviceConnectionOperationType OperationType { get; set; }

        public string Path { get; set; }

        public override string ToString()
        {
            return OperationType + " " + Path;
        }
    }
}
