// Plain stand-in for CyUSB.USBDeviceList and CyUSB.App_PnP_Callback (Cypress SuiteUSB .NET library): the
// devices that the CyUSB driver serves. No driver is reached, so the list is empty, a rescan finds nothing
// and no plug-and-play event is ever raised.
using System;
using System.Collections.Generic;

namespace CyUSB
{
    public delegate void App_PnP_Callback(IntPtr pnpEvent, IntPtr hRemovedDevice);

    public class USBDeviceList : IDisposable
    {
        private readonly List<USBDevice> devices = new List<USBDevice>();

        /// <summary>
        /// Lists the devices of the given driver classes; the callback would hear of arrivals and removals.
        /// </summary>
        public USBDeviceList(byte deviceMask, App_PnP_Callback fnCallBack)
        {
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
