// Plain stand-in for CyUSB.USBDeviceList and CyUSB.App_PnP_Callback (Cypress SuiteUSB .NET library): the
// devices that the CyUSB driver serves. No driver is reached: the list holds only the device that the setting
// CYUSB_STANDIN_DEVICE (environment) asks for, as "VID PID" (hex, such as "0456 7031"), with the path
// \\?\usb#vid_VID&pid_PID#standin0; without the setting it is empty. A rescan finds nothing more and no
// plug-and-play event is ever raised.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyUSB
{
    public delegate void App_PnP_Callback(IntPtr pnpEvent, IntPtr hRemovedDevice);

    public class USBDeviceList : IDisposable
    {
        internal const string Setting = "CYUSB_STANDIN_DEVICE";

        private readonly List<USBDevice> devices = new List<USBDevice>();

        /// <summary>
        /// Lists the devices of the given driver classes; the callback would hear of arrivals and removals.
        /// </summary>
        public USBDeviceList(byte deviceMask, App_PnP_Callback fnCallBack)
        {
            string value = Environment.GetEnvironmentVariable(Setting);
            if ((deviceMask & CyConst.DEVICES_CYUSB) != 0 && !string.IsNullOrWhiteSpace(value))
            {
                string[] ids = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                ushort vendorId = ushort.Parse(ids[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                ushort productId = ushort.Parse(ids[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                string path = string.Format(CultureInfo.InvariantCulture, @"\\?\usb#vid_{0:x4}&pid_{1:x4}#standin0", vendorId, productId);
                this.devices.Add(new CyUSBDevice(path, vendorId, productId));
            }
        }

        public int Count
        {
            get { return this.devices.Count; }
        }

        public USBDevice this[int index]
        {
            get { return this.devices[index]; }
        }

        /// <summary>
        /// Rescans the driver for devices that arrived; none is found here. Returns the number added.
        /// </summary>
        public int Add()
        {
            return 0;
        }

        /// <summary>
        /// Removes the device of the given handle; returns the number removed.
        /// </summary>
        public int Remove(IntPtr hDev)
        {
            return 0;
        }

        public void Dispose()
        {
            this.devices.Clear();
        }
    }
}
