using System.Collections.Generic;
using System.Linq;

namespace DortaTor.IXNEBEX.Hardware.ADS72
{
    /// <summary>
    /// Process-wide cache of devices keyed by device path; at most one device per path. No locking
    /// here, so callers must serialize access.
    /// </summary>
    public static class Ads7SeriesDeviceManager
    {
        private static Dictionary<string, Ads7SeriesDevice> deviceList = new Dictionary<string, Ads7SeriesDevice>();

        /// <summary>
        /// Returns the list of devices that have been created.
        /// </summary>
        public static List<Ads7SeriesDevice> Devices
        {
            get
            {
                // Returns a copy, so callers can iterate while the dictionary changes.
                return deviceList.Values.ToList();
            }
        }
        /// <summary>
        /// This method returns the device if the device already in list.
        /// If the device is not in the list, then it creates a new device
        /// and adds it to the list
        /// </summary>
        /// <param name="devicePath"></param>
        /// <returns></returns>
        public static Ads7SeriesDevice CreateOrGet(string devicePath)
        {
            Ads7SeriesDevice device = null;
            // Creation failures propagate and nothing is added, so a later call retries.
            if (!deviceList.TryGetValue(devicePath, out device))
            {
                device = Ads7SeriesDeviceFactory.CreateDevice(devicePath);
                deviceList.Add(devicePath, device);
            }

            return device;
        }
        /// <summary>
        /// This method is used to remove a particular device from the deviceList
        /// </summary>
        /// <param name="device"></param>
        public static void Remove(Ads7SeriesDevice device)
        {
            // Unknown devices are ignored; the driver is removed before the entry so both go
            // together.
            if(Devices.Contains(device))
            {
                // Looks up by reference to recover the key, since the device's path is not used as
                // the key here.
                KeyValuePair<string, Ads7SeriesDevice> entry = deviceList.First(kvp => kvp.Value == device);
                Ads7SeriesDeviceFactory.RemoveDevice(entry.Value);
                deviceList.Remove(entry.Key);
            }                      
        }
        /// <summary>
        /// Checks whether the underlying list contains the device or not
        /// </summary>
        /// <param name="devicePath"></param>
        /// <returns></returns>
        public static bool Contains(string devicePath)
        {
            return deviceList.ContainsKey(devicePath);
        }
    }
}
