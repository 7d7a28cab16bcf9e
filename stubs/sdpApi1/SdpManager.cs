// Plain stand-in for sdpApi1.SdpManager (SDP API): the list of controller boards on USB and
// their connect/disconnect notifications. No USB driver is reached: the list holds only the unit
// that the setting SDPAPI1_STANDIN_UNIT asks for (StandInUnit), and no board ever connects or
// disconnects while the program runs.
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
        /// Enumerates the boards again; without a driver only the asked-for unit is found.
        /// </summary>
        public static void refreshDevices()
        {
            StandInUnit unit = StandInUnit.Requested();
            if (unit != null && Devices.Count == 1 && ((SdpBase)Devices[0]).Unit == unit)
            {
                return;
            }

            Devices.Clear();
            if (unit != null)
            {
                Devices.Add(unit.IsFx3 ? new FX3.ADS8V1Base(unit) : new SdpBase(unit));
            }
        }
    }
}
