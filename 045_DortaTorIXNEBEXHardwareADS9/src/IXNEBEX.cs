using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Csa;

namespace DortaTor.IXNEBEX.Hardware.ADS9
{
    /// <summary>
    /// Keeps two separate lists: devices found by scanning, and devices registered by path. Both
    /// share the cache in Ads9SeriesDeviceManager.
    /// </summary>
    public class IXNEBEX : IHardwareInterface
    {
        /// <summary>
        /// Static like both lists, so all IXNEBEX instances share one lock.
        /// </summary>
        static readonly object lockObject = new object();
        static readonly string ADS9V1Desc = "VID_0456&PID_B62F";
        static readonly string ADS9V2Desc = "VID_0456&PID_B666";
        //To be used for simulated HW
        internal static readonly string ADS9V2Desc_Sim = "Ads9SeriesDeviceAds9V2_Sim";
        bool InitFailed = false;

        static List<Ads9SeriesDevice> attachedDevices = new List<Ads9SeriesDevice>();

        static Dictionary<string, Ads9SeriesDevice> registeredDevices = new Dictionary<string, Ads9SeriesDevice>();

        public IXNEBEX()
        {
        }

        public string FriendlyName
        {
            get { return "ADS9 Series Interface"; }
        }

        /// <summary>
        /// determine the ADS9 Series family of devices attached.  Create an array of DeviceController
        /// devices and this interface to communicate with the devices.
        /// Query the interface for an array of all of the attached ADS9 Series devices.
        /// </summary>
        public IControllerDevice[] AttachedDevices
        {
            get
            {
                lock (lockObject)
                {
                    // Nothing in this class ever sets InitFailed, so this branch never returns
                    // early.
                    if (InitFailed) return new IControllerDevice[0];

                    var devicePaths = new string[0];

                    // Populate our devicePaths array with full names (including unique device ID's) for all 
                    // devices connected to the system that match the target interface GUID.
                    try
                    {
                        devicePaths = DeviceController.ListAllDevices();
                        // Keeps only paths carrying one of the two USB ids; simulator paths never
                        // get through here.
                        devicePaths = devicePaths.Where(t => Ads9SeriesDeviceManager.IsAds9SeriesDevice(t)).ToArray();
                    }
                    catch (System.ArgumentException)
                    {
                        // nothing to do - no devices of the designated type connected
                        foreach (var dev in attachedDevices)
                        {
                            dev.Dispose();
                            Ads9SeriesDeviceManager.Remove(dev);
                        }
                        attachedDevices.Clear();
                        // If listing throws ArgumentException, every tracked device is disposed,
                        // removed from the cache and dropped from the list.
                        return new IControllerDevice[0];
                    }

                    // Find out if any of our ADS9 Series devices have been removed from the system, and 
                    // dispose of them if so...  The following datastructures use the full device path name
                    // as a key or identifier - this is a necessity in order to prevent incorrect operation
                    // in a multi-device system.
                    for (int i = 0; i < attachedDevices.Count; i++)
                    {
                        bool deviceFound = false;

                        foreach (string devicePath in devicePaths)
                        {
                            try
                            {
                                if (devicePath == attachedDevices[i].DevicePath)
                                {
                                    deviceFound = true;
                                    break;
                                }
                            }
                            catch (System.Exception)
                            {
                            }
                        }

                        // dispose of ADS9 Series devices that have been removed from the system...
                        if (!deviceFound)
                        {
                            var dev = attachedDevices[i];
                            dev.Dispose();
                            Ads9SeriesDeviceManager.Remove(dev);
                            attachedDevices.Remove(dev);
                            // Step back so the entry that moved into slot i is not skipped after
                            // the removal.
                            i--;
                        }
                    }

                    // Instantiate DeviceController objects for any newly present target devices, and
                    // add to our global list of target device controllers.
                    foreach (string devicePath in devicePaths)
                    {
                        try
                        {
                            if (String.IsNullOrEmpty(devicePath) || !Ads9SeriesDeviceManager.IsAds9SeriesDevice(devicePath))
                            {
                                continue;
                            }

                            bool controllerFound = false;
                            foreach (var device in attachedDevices)
                            {
                                if (device.DevicePath == devicePath)
                                {
                                    controllerFound = true;
                                }
                            }

                            if (!controllerFound)
                            {
                                Ads9SeriesDevice controller = null;
                                // Reuses the cached object when the same path was registered, so
                                // both lists can hold one instance.
                                controller = Ads9SeriesDeviceManager.CreateOrGet(devicePath);

                                attachedDevices.Add(controller);
                            }
                        }
                        catch (Exception ex)// if connector protection fuse blows, we get this exception, while scanning for compatible devices
                        {
                            MessageBox.Show(ex.Message, "Error Loading ADS7", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }

                    return attachedDevices.ToArray();
                }
            }
        }

		/// <summary>
		/// Ignores its argument and does a full scan.
		/// </summary>
		public IControllerDevice[] AttachedDevicesFromPaths(String[] connectedDevicePaths)
        {
            return AttachedDevices;
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can walk it while devices register or
        /// unregister.
        /// </summary>
        public IControllerDevice[] GetRegisteredDevices()
        {
            IControllerDevice[] regDevs;
            lock (lockObject)
            {
                regDevs = registeredDevices.Values.ToArray();
            }

            return regDevs;
        }

        /// <summary>
        /// Check if a hardware device is supported by this interface
        /// </summary>
        public bool IsSupportedDevice(string devicePath)
        {
            // Check for hardware    
            if ((devicePath.Contains(ADS9V1Desc, true))
                || (devicePath.Contains(ADS9V2Desc, true)))
            {
                return true;
            }
            // Check for simulator
            else if (devicePath.Contains(ADS9V2Desc_Sim, true))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// registers a device with the interface based on its device path.
        /// if the device cannot be registered a valid controller object is not returned
        /// Device should also be added to the attached device list
        /// </summary>
        /// <param name="devicePath">device path</param>
        /// <returns>valid IControllerDevice object is device is registered - otherwise its an empty (not null) object representing the size of a remote controller</returns>
        public IControllerDevice RegisterDevice(string devicePath)
        {
            lock (lockObject)
            {
                if (registeredDevices.ContainsKey(devicePath))
                {
                    throw new System.Exception("The device " + devicePath + " has already been registered");
                }

                Ads9SeriesDevice controller = null;

                try
                {
                    controller = Ads9SeriesDeviceManager.CreateOrGet(devicePath);
                }
                catch (System.Exception)
                {
                    throw;
                }

                registeredDevices.Add(devicePath, controller);
                return controller;
            }
        }

        /// <summary>
        /// Throws InvalidCastException for any device that is not an Ads9SeriesDevice.
        /// </summary>
        public IControllerDevice UnregisterDevice(IControllerDevice device)
        {
            lock (lockObject)
            {
                return UnregisterDevice(((Ads9SeriesDevice)device).DevicePath);
            }
        }

        public IControllerDevice UnregisterDevice(string devicePath)
        {
            lock (lockObject)
            {
                if (!registeredDevices.ContainsKey(devicePath))
                {
                    throw new System.Exception("The device " + devicePath + " has not been registered. No device to remove.");
                }

                var controller = registeredDevices[devicePath];
                // The device is disposed and taken out of the cache and the attached list.
                controller.Dispose();
                Ads9SeriesDeviceManager.Remove(controller);
                attachedDevices.Remove(controller);

                registeredDevices.Remove(devicePath);

                return controller;
            }
        }
    }
}
