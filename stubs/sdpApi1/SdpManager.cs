// Plain stand-in for sdpApi1.SdpManager (SDP API): the list of controller boards on USB and
// their connect/disconnect notifications. No USB driver is reached, so the list stays empty and
// no board ever connects or disconnects.
using System.Collections.Generic;

namespace sdpApi1
{
    public delegate void DeviceStateChangedHandler(CsaController source, CsaDevEvt eventType);

    public static class SdpManager
    {
        private static readonly List<CsaController> Devices = new List<CsaController>();

        /// <summary>
        /// Handlers are not kept: no device state ever changes.
        /// </summary>
        public static event DeviceStateChangedHandler DeviceStateChanged
        {
            add { }
            remove { }
        }

        public static IReadOnlyList<CsaController> DeviceList
        {
            get { return Devices.AsReadOnly(); }
        }

        /// <summary>
        /// Enumerates the boards again; without a driver none is found.
        /// </summary>
        public static void refreshDevices()
        {
            Devices.Clear();
        }
    }
}
