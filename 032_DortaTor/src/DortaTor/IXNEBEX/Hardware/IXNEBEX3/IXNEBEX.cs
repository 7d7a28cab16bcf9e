/*
 * Finds attached IXNEBEX3 units and keeps two separate collections of IXNEBEX3Device objects. The
 * first is a cache that is rebuilt on each read of AttachedDevices. The second is a path-keyed
 * dictionary that only RegisterDevice fills and UnregisterDevice empties. AttachedDevices asks
 * DeviceController for the current path list, disposes and drops cached devices whose path is no
 * longer listed, then opens a device for each new path that contains IXNEBEX3Desc. Only the
 * registered dictionary is guarded by lockObject; the attached cache is read and changed without
 * locking. If DeviceController.Init throws in the constructor, discovery reports no devices for
 * the life of the object.
 */
namespace DortaTor.IXNEBEX.Hardware.IXNEBEX3
{
    using DortaTor.Csa;
    using DortaTor.IXNEBEX.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Hardware plugin that enumerates attached IXNEBEX3 units and tracks the ones callers register,
    /// keyed by device path.
    /// </summary>
    public class IXNEBEX : IHardwareInterface
    {
        /// <summary>
        /// Substring matched case-insensitively against device paths to pick out IXNEBEX3 units.
        /// </summary>
        public const string IXNEBEX3Desc = "VID_0456&PID_7032";
        /// <summary>
        /// Cache filled by AttachedDevices; an entry survives across reads while its path is still
        /// listed, so repeated reads return the same device objects.
        /// </summary>
        List<IXNEBEX3Device> attachedDevices = new List<IXNEBEX3Device>();
        /// <summary>
        /// Devices opened through RegisterDevice, keyed by the exact path string passed in; this is
        /// separate from attachedDevices, so one path can be present in both as two distinct
        /// objects.
        /// </summary>
        Dictionary<string, IXNEBEX3Device> registeredDevices = new Dictionary<string, IXNEBEX3Device>();
        object lockObject = new object();
        /// <summary>
        /// Set only by the constructor and never cleared, so one failed Init disables discovery
        /// permanently.
        /// </summary>
        bool InitFailed = false;

        public IXNEBEX()
        {
            try
            {
                HardwareControl.DeviceController.Init();
            }
            catch (Exception)
            {
                InitFailed = true;
            }
        }

        /// <summary>
        /// Only drops the references; the cached devices are not disposed here.
        /// </summary>
        ~IXNEBEX()
        {
            for (int i = 0; i < attachedDevices.Count; i++)
                attachedDevices[i] = null;
        }

        #region IHardwareInterface Members

        public string FriendlyName => "IXNEBEX3 Interface";

        public IControllerDevice[] AttachedDevices
        {
            get
            {
                if (InitFailed)
                    return new IControllerDevice[0];

                string[] deviceList = new string[0];
                try
                {
                    deviceList = HardwareControl.DeviceController.ListAllDevices();
                }
                catch (ArgumentException)
                {
                    // An ArgumentException from the listing is treated as no devices at all, so
                    // the cached entries are disposed and the cache is cleared.
                    foreach (IXNEBEX3Device cachedDevice in attachedDevices)
                        cachedDevice.Dispose();
                    attachedDevices.Clear();
                    return new IControllerDevice[0];
                }

                // First pass: a cached device is kept only if its DevicePath is exactly equal, as
                // a string, to one of the listed paths.
                for (int i = 0; i < attachedDevices.Count; i++)
                {
                    bool devicePresent = false;
                    foreach (string device in deviceList)
                    {
                        // An exception while reading DevicePath, for example after the device was
                        // disposed and its Controller set to null, is swallowed and leaves
                        // devicePresent false, so that entry is removed.
                        try
                        {
                            if (device == attachedDevices[i].DevicePath)
                            {
                                devicePresent = true;
                                break;
                            }
                        }
                        catch (Exception) { }
                    }

                    if (!devicePresent)
                    {
                        attachedDevices[i].Dispose();
                        attachedDevices.Remove(attachedDevices[i]);
                        // Stepping back one slot makes the entry that shifted into position i
                        // after the removal get checked next instead of being skipped.
                        i--;
                    }
                }


                // Second pass: create a device for each newly listed IXNEBEX3 path; a failure on one
                // path shows a message box and the loop moves on to the next.
                foreach (string device in deviceList)
                {
                    try
                    {
                        if(String.IsNullOrEmpty(device))
                            continue;
                        
                        // Paths that do not contain IXNEBEX3Desc are ignored, so only matching
                        // paths ever become devices.
                        if (!device.Contains(IXNEBEX3Desc, true))
                            continue;

                        bool alreadyAdded = false;
                        foreach (IXNEBEX3Device attachedDevice in attachedDevices)
                        {
                            if (attachedDevice.DevicePath == device)
                                alreadyAdded = true;
                        }

                        if (!alreadyAdded)
                        {
                            // The constructor opens the unit and can throw, for example on
                            // outdated firmware; the exception goes to the catch below and nothing
                            // is added for that path.
                            IXNEBEX3Device ixnebexDevice = new IXNEBEX3Device(device);
                            attachedDevices.Add(ixnebexDevice);
                        }
                    }
                    catch (Exception ex) { MessageBox.Show(ex.Message, "Error Loading IXNEBEX3", MessageBoxButtons.OK, MessageBoxIcon.Exclamation); }
                }

                // A new array is returned, so callers cannot change the cache through it.
                return attachedDevices.ToArray();
            }
        }

        public IControllerDevice[] AttachedDevicesFromPaths(string[] connectedDevicePaths)
        {
            // The path list argument is ignored; the result is the same as reading
            // AttachedDevices.
            return this.AttachedDevices;
        }

        public IControllerDevice[] GetRegisteredDevices()
        {
            lock (lockObject)
                return registeredDevices.Values.ToArray();
        }

        public IControllerDevice RegisterDevice(string devicePath)
        {
            lock (lockObject)
            {
                // A second registration of the same path throws rather than returning the existing
                // device.
                if (registeredDevices.ContainsKey(devicePath))
                    throw new Exception("The device " + devicePath + " has already been registered");
                IXNEBEX3Device dev = null;
                // A constructor exception is rethrown unchanged and the dictionary is left
                // untouched.
                try { dev = new IXNEBEX3Device(devicePath); }
                catch (Exception)
                { throw; }

                registeredDevices.Add(devicePath, dev);
                return dev;
            }
        }

        public IControllerDevice UnregisterDevice(string devicePath)
        {
            lock (lockObject)
            {
                if (!registeredDevices.ContainsKey(devicePath))
                    throw new Exception("The device " + devicePath + " has not been registered. No device to remove.");
                IXNEBEX3Device dev = registeredDevices[devicePath];
                // The device is disposed before it is removed and is still returned, so the caller
                // receives an object whose Controller is already null.
                dev.Dispose();
                registeredDevices.Remove(devicePath);
                return dev;
            }
        }

        public IControllerDevice UnregisterDevice(IControllerDevice hwDevice)
        {
            // Taking lockObject again in the string overload is allowed because a C# lock is
            // reentrant on the same thread.
            lock (lockObject)
            {
                // Throws InvalidCastException for any device that is not a IXNEBEX3Device.
                return UnregisterDevice(((IXNEBEX3Device)hwDevice).DevicePath);
            }
        }

        public bool IsSupportedDevice(string devicePath)
        {
            // Uses the same Contains test with IXNEBEX3Desc as the discovery pass.
            return devicePath.Contains(IXNEBEX3Desc, true);
        }
        #endregion
    }
}
