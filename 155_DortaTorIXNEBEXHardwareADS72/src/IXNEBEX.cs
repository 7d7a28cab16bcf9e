using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Csa;

namespace DortaTor.IXNEBEX.Hardware.ADS72
{
    /// <summary>
    /// IXNEBEX class for the ADS7 family of devices
    /// </summary>
    /// <remarks>
    /// indirectly implements <see cref="IHardwareInterface"/>, used to discover ADS7 series devices by the host.
    /// </remarks>
    public class IXNEBEX : IHardwareInterface
    {
        /// <summary>
        /// Must stay in step with the identifiers in Ads7SeriesDeviceFactory, which decides what
        /// can actually be created.
        /// </summary>
        private static readonly string ADS7V1Desc = "VID_0456&PID_B62C";
        private static readonly string ADS7V2Desc = "VID_0456&PID_B62D";
        private static readonly string ADS8V1Desc = "VID_0456&PID_B663";
        private static readonly string ADS8V1Desc2 = "VID_0456&PID_B651";
        /// <summary>
        /// Both collections are static, and so is the lock object, so all IXNEBEX instances share
        /// them and one lock guards them.
        /// </summary>
        static List<Ads7SeriesDevice> attachedDevices = new List<Ads7SeriesDevice>();
        static Dictionary<string, Ads7SeriesDevice> registeredDevices = new Dictionary<string, Ads7SeriesDevice>();
        bool InitFailed = false ;

        private static readonly object lockObject = new object();
        /// <summary>
        /// Constructor for the IXNEBEX class
        /// </summary>
        public IXNEBEX()
        {
            try
            {
                DeviceController.Init();
            }
            catch (System.Exception)
            {
                //eat this exception now - allow the rest of the plugin to start up
                InitFailed = true;
                // With init failed, AttachedDevices always returns an empty array.
                return;
            }
        }

        /// <summary>
        /// <see cref="IHardwareInterface.FriendlyName"/>
        /// Returns the name of the device
        /// </summary>
        public string FriendlyName
        {
            get
            {
                return "ADS7 Series Interface";
            }
        }

        /// <summary>
        /// Gets an array of <see cref="IControllerDevice"/> presently attached to the host.
        /// Does not query devices.
        /// </summary>
        public IControllerDevice[] AttachedDevices
        {
            get
            {
                lock (lockObject)
                {
                    if (InitFailed)
                        return new IControllerDevice[0];

                    string[] all_devices = new string[0];
                    try
                    {
                        //list all devices returns instrument control devices, which can kill debug sessions when the driver tries
                        //to use it again! Therefore filter to only include devices that can load fpgas.
                        all_devices = DeviceController.ListAllDevices();
                        // The filter keeps only paths a device can be created for, so the loop
                        // below never hits the factory's "No device found" path for them.
                        all_devices = all_devices.Where(t => Ads7SeriesDeviceFactory.IsAds7SeriesDevice(t)).ToArray();
                    }
                    catch (System.ArgumentException)
                    {
                        // A listing failure disposes the tracked devices, removes them from the
                        // manager and clears the list.
                        foreach (var ads7_device in attachedDevices)
                        {
                            ads7_device.Dispose();
                            Ads7SeriesDeviceManager.Remove(ads7_device);
                        }
                        attachedDevices.Clear();
                        return new IControllerDevice[0];
                    }

                    //remove any devices that are in the attachedDevices list but not in the all device list
                    for (int x = 0; x < attachedDevices.Count; x++)
                    {
                        bool found = false;

                        foreach (string s in all_devices)
                        {
                            try
                            {
                                if (s == attachedDevices[x].DevicePath)
                                {
                                    found = true;
                                    break;
                                }
                            }
                            catch (System.Exception)
                            {
                            }
                        }

                        // A device no longer listed is disposed and dropped from both the manager
                        // and the local list.
                        if (!found)
                        {
                            Ads7SeriesDevice ads7_device = attachedDevices[x];
                            ads7_device.Dispose();
                            Ads7SeriesDeviceManager.Remove(ads7_device);
                            attachedDevices.Remove(ads7_device);
                            // Steps back because removing at x shifts the next entry into position
                            // x.
                            x--;
                        }
                    }

                    foreach (string s in all_devices)
                    {
                        try
                        {
                            if (string.IsNullOrEmpty(s)) { continue; }
                            if (!Ads7SeriesDeviceFactory.IsAds7SeriesDevice(s)) { continue; }

                            bool found = false;
                            foreach (Ads7SeriesDevice dev in attachedDevices)
                            {
                                if (dev.DevicePath == s)
                                {
                                    found = true;
                                }
                            }

                            if (!found)
                            {
                                //device not found. Need to create a new one.
                                Ads7SeriesDevice new_dev = Ads7SeriesDeviceManager.CreateOrGet(s);
                                attachedDevices.Add(new_dev);
                            }
                        }
                        catch (System.Exception e)
                        {
                            // A failure for one path shows a message and the loop continues with
                            // the remaining paths.
                            MessageBox.Show(e.Message, "Error Loading ADS7", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }
                    return attachedDevices.ToArray();
                }
            }
        }

        /// <summary>
        /// The given paths are ignored; the result comes from a fresh enumeration.
        /// </summary>
        public IControllerDevice[] AttachedDevicesFromPaths(string[] connectedDevicePaths)
        {
            return AttachedDevices;
        }

        /// <summary>
        /// Gets an array of <see cref="IControllerDevice"/> that are presently registered with the plugin framework.
        /// </summary>
        /// <returns></returns>
        public IControllerDevice[] GetRegisteredDevices()
        {
            lock (lockObject)
            {
                return registeredDevices.Values.ToArray();
            }
        }

        /// <summary>
        /// Attempts to registers a device given a device path
        /// </summary>
        /// <param name="devicePath">eg 1:1, 1:2, usb:2, etc</param>
        /// <returns>The <see cref="IControllerDevice"/> that was registered</returns>
        public IControllerDevice RegisterDevice(string devicePath)
        {
            lock (lockObject)
            {
                // Duplicate registration is rejected, though the same device object may also be in
                // the attached list.
                if (registeredDevices.ContainsKey(devicePath))
                {
                    throw new System.Exception("The device " + devicePath + " has already been registered");
                }

                Ads7SeriesDevice ret = null;
                try
                {
                    ret = Ads7SeriesDeviceManager.CreateOrGet(devicePath);
                }
                catch (System.Exception)
                {
                    throw;
                }

                registeredDevices.Add(devicePath, ret);
                return ret;
            }
        }

        /// <summary>
        /// Unregisters a hardware device
        /// </summary>
        /// <param name="devicePath">The device to be removed</param>
        /// <returns>The <see cref="IControllerDevice"/> that was unregistered</returns>
        public IControllerDevice UnregisterDevice(string devicePath)
        {
            lock (lockObject)
            {
                if (!registeredDevices.ContainsKey(devicePath))
                {
                    throw new System.Exception("The device " + devicePath + " has not been registered. No device to remove.");
                }
                Ads7SeriesDevice ret = registeredDevices[devicePath];
                // The device is disposed and removed from the manager and the attached list.
                ret.Dispose();
                Ads7SeriesDeviceManager.Remove(ret);
                attachedDevices.Remove(ret);
                registeredDevices.Remove(devicePath);
                return ret;
            }
        }

        /// <summary>
        /// Unregisters a hardware device
        /// </summary>
        /// <param name="hwDevice">the device to be removed</param>
        /// <returns>The <see cref="IControllerDevice"/> that was unregistered</returns>
        public IControllerDevice UnregisterDevice(IControllerDevice hwDevice)
        {
            lock (lockObject)
            {
                // Throws InvalidCastException for a device not created by this plugin; the lock is
                // re-entered inside, which Monitor allows.
                return UnregisterDevice(((Ads7SeriesDevice)hwDevice).DevicePath);
            }
        }

        /// <summary>
        /// Tells whether the DevicePath is supported by the hardware interface plugin. Does not query that device!
        /// </summary>
        /// <param name="devicePath">The path of the device in question</param>
        /// <returns>true if the path is supported</returns>
        public bool IsSupportedDevice(string devicePath)
        {
            return (devicePath.Contains(ADS7V1Desc, true) || devicePath.Contains(ADS7V2Desc, true) 
                || devicePath.Contains(ADS8V1Desc, true) || devicePath.Contains(ADS8V1Desc2, true));
        }

    }
}
