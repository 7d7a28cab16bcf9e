// Plain stand-in for CyUSB.CyConst (Cypress SuiteUSB .NET library): the constants its callers pass to
// the device list and to control transfers.
using System;

namespace CyUSB
{
    public static class CyConst
    {
        /// <summary>Device class mask: devices served by the CyUSB driver.</summary>
        public const byte DEVICES_CYUSB = 0x01;

        /// <summary>Control request recipient: the device.</summary>
        public const byte TGT_DEVICE = 0x00;

        /// <summary>Control request type: vendor request.</summary>
        public const byte REQ_VENDOR = 0x40;

        /// <summary>The Windows plug-and-play events handed to <see cref="App_PnP_Callback"/>.</summary>
        public static readonly IntPtr DBT_DEVICEARRIVAL = new IntPtr(0x8000);
        public static readonly IntPtr DBT_DEVICEREMOVECOMPLETE = new IntPtr(0x8004);
    }
}
