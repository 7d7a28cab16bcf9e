/*
 * Operations a connection job may call on the main panel: show or remove a device's panel, refresh
 * evaluation boards for a path, list hardware interfaces and update firmware.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;
using DortaTor.Vector.Common;
using IXNEBEXDownloader.DeviceConnections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace IXNEBEXDownloader
{
    internal interface IMainIxnebexPanel
    {

        void ShowDevicePanel(IControllerDevice device);

        void RemoveDevicePanel(IControllerDevice device);

        void RefreshEvalBoards(IControllerDevice device, string path);

        IEnumerable<IHardwareInterface> GetHardwareInterfaces();

        void UpdateFirmware(IFirmwareUpdater device);
    }
}
