using DortaTor.IXNEBEX.Interfaces;

namespace IXNEBEXDownloader.DeviceConnections
{
    /// <summary>
    /// A device arrived: the hardware interface that supports its path registers it and its panel
    /// is shown, after a firmware update where the device asks for one. Every registered unit then
    /// looks again for eval boards, since the new device may be one.
    /// </summary>
    internal class AddDeviceConnectionJob : IDeviceConnectionJob
    {
        private readonly string path;

        public AddDeviceConnectionJob(string path)
        {
            this.path = path;
        }

        public void Run(IMainIxnebexPanel mainIxnebexPanel)
        {
            foreach (IHardwareInterface hardwareInterface in mainIxnebexPanel.GetHardwareInterfaces())
            {
                if (!hardwareInterface.IsSupportedDevice(path))
                {
                    continue;
                }

                IControllerDevice device = hardwareInterface.RegisterDevice(path);
                IFirmwareUpdater firmwareUpdater = device as IFirmwareUpdater;
                if (firmwareUpdater != null && firmwareUpdater.UpdateRequired)
                {
                    mainIxnebexPanel.UpdateFirmware(firmwareUpdater);
                }
                mainIxnebexPanel.ShowDevicePanel(device);
            }

            RefreshAllEvalBoards(mainIxnebexPanel, path);
        }

        internal static void RefreshAllEvalBoards(IMainIxnebexPanel mainIxnebexPanel, string path)
        {
            foreach (IHardwareInterface hardwareInterface in mainIxnebexPanel.GetHardwareInterfaces())
            {
                foreach (IControllerDevice device in hardwareInterface.GetRegisteredDevices())
                {
                    mainIxnebexPanel.RefreshEvalBoards(device, path);
                }
            }
        }
    }
}
