namespace Hardware.IIOSupport.Utility
{
    using System;
    using System.Linq;
    using DortaTor.Csa;
    using DortaTor.Csa.Logging;
    using Microsoft.Win32;

    /// <summary>
    /// Maps a USB board's COM port to its unique (serial) ID and back through the USB device
    /// entries under HKLM\SYSTEM\CurrentControlSet\Enum\USB, and finds its mass-storage drive.
    /// A virtual COM port sits on an interface of a composite device (VID_x&amp;PID_y&amp;MI_nn): its
    /// instance name starts with the composite device's ParentIdPrefix, whose key name is the ID.
    /// </summary>
    internal class USBUtility
    {
        private const string UsbKeyName = @"SYSTEM\CurrentControlSet\Enum\USB";

        private readonly DriveFinderUtility driveFinder = new DriveFinderUtility();

        public string GetSDPK1Drive(string comPort)
        {
            return this.driveFinder.GetSDPK1Drive(comPort);
        }

        /// <summary>
        /// Returns the unique ID of the device with the given VID/PID that owns the COM port, or
        /// an empty string.
        /// </summary>
        public string GetUSBUniqueIDFromCom(string vidPid, string comPort, bool isVirtual)
        {
            return this.Find(vidPid, isVirtual, (id, port) => port.EqualsIgnoreCase(comPort))?.Item1 ?? string.Empty;
        }

        /// <summary>
        /// Returns the COM port of the device with the given unique ID, or an empty string.
        /// </summary>
        public string GetComfromUniqueID(string uniqueId, bool isVirtual)
        {
            return this.Find(string.Empty, isVirtual, (id, port) => id.EqualsIgnoreCase(uniqueId))?.Item2 ?? string.Empty;
        }

        private Tuple<string, string> Find(string vidPid, bool isVirtual, Func<string, string, bool> match)
        {
            try
            {
                using (var usb = Registry.LocalMachine.OpenSubKey(UsbKeyName, false))
                {
                    var deviceKeys = usb?.GetSubKeyNames().Where(d => d.Contains(vidPid)).ToList();
                    foreach (var deviceKey in deviceKeys ?? Enumerable.Empty<string>().ToList())
                    {
                        using (var device = usb.OpenSubKey(deviceKey, false))
                        {
                            foreach (var instance in device?.GetSubKeyNames() ?? new string[0])
                            {
                                using (var parameters = device.OpenSubKey(instance + @"\Device Parameters", false))
                                {
                                    var port = parameters?.GetValue("PortName") as string;
                                    if (string.IsNullOrWhiteSpace(port))
                                    {
                                        continue;
                                    }

                                    var id = isVirtual ? GetCompositeId(usb, deviceKeys, instance) : instance;
                                    if (id != null && match(id, port))
                                    {
                                        return Tuple.Create(id, port);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Security.SecurityException e)
            {
                TraceLogger.WriteLine("Could not read USB registry keys: \n\t{0}", e);
            }

            return null;
        }

        private static string GetCompositeId(RegistryKey usb, System.Collections.Generic.List<string> deviceKeys, string interfaceInstance)
        {
            foreach (var deviceKey in deviceKeys.Where(k => !k.Contains("&MI_")))
            {
                using (var device = usb.OpenSubKey(deviceKey, false))
                {
                    foreach (var instance in device?.GetSubKeyNames() ?? new string[0])
                    {
                        using (var key = device.OpenSubKey(instance, false))
                        {
                            var prefix = key?.GetValue("ParentIdPrefix") as string;
                            if (!string.IsNullOrEmpty(prefix) && interfaceInstance.StartsWith(prefix + "&", StringComparison.OrdinalIgnoreCase))
                            {
                                return instance;
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
