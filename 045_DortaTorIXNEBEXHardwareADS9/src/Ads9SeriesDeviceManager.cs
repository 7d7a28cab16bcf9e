/*
 * Keeps a process-wide cache of ADS9 devices keyed by device path and builds each device on first
 * request from the USB id in its path. Each new device gets its own DeviceController, which the
 * register and memory IO objects share. Unit indexes come from a separate path map that Remove
 * never clears, so a device that leaves and returns on the same path keeps its number. The static
 * collections take no lock here; the IXNEBEX calls that use them run inside its lock.
 */
using DortaTor.Csa;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Hardware.ADS9.Fx3FirmwareSupport;
using DortaTor.IXNEBEX.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.IXNEBEX.Hardware.ADS9
{
    public static class Ads9SeriesDeviceManager
    {
        /// <summary>
        /// Vendor/product id strings looked for inside device paths.
        /// </summary>
        public const string ADS9V1Desc = "VID_0456&PID_B62F";
        public const string ADS9V2Desc = "VID_0456&PID_B666";

        static private Dictionary<string, Ads9SeriesDevice> deviceList = new Dictionary<string, Ads9SeriesDevice>();
        private static Dictionary<string, int> deviceIndexMap = new Dictionary<string, int>();
        static private int deviceIndex = 0;

        /// <summary>
        /// Returns the cached device for the path or builds one (a simulator path is an ADS9-V2);
        /// throws ArgumentException if the path matches neither USB id.
        /// </summary>
        public static Ads9SeriesDevice CreateOrGet(string devicePath)
        {
            Ads9SeriesDevice device = null;
            if (!deviceList.TryGetValue(devicePath, out device))
            {
                string hardwareId = String.Empty;
                // The V1 id is tested first; a V2 id or the simulator name yields "ADS9-V2", and
                // anything else throws before a controller is created.
                if (devicePath.Contains(ADS9V1Desc, true))
                {
                    hardwareId = "ADS9-V1";
                }
                else if (devicePath.Contains(ADS9V2Desc, true) || devicePath.Contains(IXNEBEX.ADS9V2Desc_Sim, true))
                {
                    hardwareId = "ADS9-V2";
                }
                else
                {
                    throw new ArgumentException("No device found for: " + devicePath);
                }

                DeviceController controller = new DeviceController(devicePath);
                IFpgaRegisterIo ioRegisters = new FpgaRegisterIo(controller);
                IFpgaMemoryIo ioMemory = new FpgaMemoryIo(controller);

                device = new Ads9SeriesDevice(hardwareId, controller, ioRegisters, ioMemory)
                {
                    DevicePath = devicePath
                };
                // Caching by path means later calls for this path return this same instance.
                deviceList.Add(devicePath, device);

                device.DeviceIndex = GetUnitIndex(devicePath);
            }
            return device;
        }

        public static void Remove(Ads9SeriesDevice device)
        {
            // An instance not in the cache is ignored; otherwise its key is found by reference and
            // removed.
            if (Devices.Contains(device))
            {
                var kvp = deviceList.First(kvp1 => kvp1.Value == device);
                deviceList.Remove(kvp.Key);
            }
        }

        public static bool Contains(string devicePath)
        {
            return deviceList.ContainsKey(devicePath);
        }

        public static List<Ads9SeriesDevice> Devices
        {
            get { return deviceList.Values.ToList(); }
        }

        /// <summary>
        /// Numbers start at 0 in first-seen order: paths A, B, A give 0, 1, 0.
        /// </summary>
        private static int GetUnitIndex(string devicePath)
        {
            int index;
            if (!deviceIndexMap.TryGetValue(devicePath, out index))
            {
                index = deviceIndex++;
                deviceIndexMap.Add(devicePath, index);
            }
            return index;
        }

        /// <summary>
        /// Unlike CreateOrGet, this does not accept the simulator name, so the IXNEBEX listing
        /// filter drops simulator paths.
        /// </summary>
        public static bool IsAds9SeriesDevice(string devPath)
        {
            return devPath.Contains(ADS9V1Desc, true) || devPath.Contains(ADS9V2Desc, true);
        }

    }
}
