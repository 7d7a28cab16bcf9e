using DortaTor.IXNEBEX.Interfaces;

namespace IXNEBEXDownloader.DeviceConnections
{
    /// <summary>
    /// A device left: the hardware interface that supports its path unregisters it and its panel
    /// goes; the units still registered look again for eval boards, since it may have been one.
    /// </summary>
    internal class RemoveDeviceConnectionJob : IDeviceConnectionJob
    {
        private readonly string path;

        public RemoveDeviceConnectionJob(string path)
        {
            this.path = path;
        }

        public void Run(IMainIxnebexPanel mainIxnebexPanel)
        {
            foreach (IHardwareInterface hardwareInterface in mainIxnebexPanel.GetHardwareInterfaces())
            {
                if (hardwareInterface.IsSupportedDevice(path))
                {
                    mainIxnebexPanel.RemoveDevicePanel(hardwareInterface.UnregisterDevice(path));
                }
            }

            AddDeviceConnectionJob.RefreshAllEvalBoards(mainIxnebexPanel, path);
        }
    }
}
