/*
 * Exposes a controller's firmware version, build time and serial number. The version and build
 * time come from one GetFirmwareInfo call, made on the first read of either, and are then cached.
 * The serial number is asked of the controller on every read.
 */
using System;
using DortaTor.IXNEBEX.HardwareControl;

namespace DortaTor.IXNEBEX.Interfaces
{
    public class Firmware : IHardwareFirmware
    {
        private DeviceController controller;
        private Version version;
        private DateTime buildDateTime;

        public Firmware(DeviceController controller)
        {
            this.controller = controller;
        }

        public Version Version
        {
            get
            {
                // A null version marks the cache as empty, so if the controller leaves it null,
                // each later read asks again.
                if (version == null)
                {
                    controller.GetFirmwareInfo(out version, out buildDateTime);
                }

                return version;
            }
        }

        public DateTime BuildDateTime
        {
            get
            {
                if (version == null)
                {
                    controller.GetFirmwareInfo(out version, out buildDateTime);
                }

                return buildDateTime;
            }
        }

        public string SerialNumber
        {
            get { return controller.GetSerialNumber(); }
        }
    }
}
