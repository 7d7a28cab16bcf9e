namespace IXNEBEXDownloader.DeviceConnections
{
    /// <summary>
    /// Work for one connection action, run against the main panel it is given.
    /// </summary>
    internal interface IDeviceConnectionJob
    {
        void Run(IMainIxnebexPanel mainIxnebexPanel);
    }
}
