namespace IXNEBEXDownloader.DeviceConnections
{
    /// <summary>
    /// Builds the job that carries out one queued connection action.
    /// </summary>
    internal interface IDeviceConnectionJobFactory
    {
        IDeviceConnectionJob CreateJob(DeviceConnectionAction action);
    }
}
