/*
 * Exposes ADS7 boards through the hardware-interface contract. Construction initialises the USB
 * layer, and each read of AttachedDevices asks that layer for the current device paths. It then
 * prunes a static cache of device objects shared by all instances, keeping only entries whose
 * DevicePath is still listed. A failed initialisation turns AttachedDevices into an empty result,
 * and the registration members throw NotSupportedException.
 */
using System;
using System.Collections.Generic;

using DortaTor.IXNEBEX.Hardware.ADS7;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.USB;

using System.Windows.Forms;

using DortaTor.IXNEBEX.ADS7;

namespace DortaTor.IXNEBEX.Hardware.ADS7
{
    public class IXNEBEX : IHardwareInterface
    {
        /// <summary>
        /// devices in the Hadware
        /// </summary>
        static List<ADS7Device> attachedDevices = new List<ADS7Device>();
        /// <summary>
        /// Set when CSA_USB.Init throws, so later AttachedDevices reads skip the USB layer and
        /// return an empty array.
        /// </summary>
        bool InitFailed = false;
        #region IHardwareInterface Members

        public IXNEBEX()
        {
            // Any exception from initialisation is recorded rather than thrown, so construction
            // does not fail on USB errors.
            try
            {              
                CSA_USB.Init();
            }
            catch (Exception)
            {
                InitFailed = true;
            }
        }

        public string FriendlyName
        {
            get { return "ADS7 Interface"; }
        }

        /// <summary>
        /// Hadware List of SDP boards
        /// </summary>
        public IHardwareDevice[] AttachedDevices
        {
            get
            {
                if (this.InitFailed) return new IHardwareDevice[0];
                String[] currentAttachments = new String[0];
                try
                {
                    currentAttachments = CSA_USB.ListAllDevices();
                }
                catch (ArgumentException TooManyMethodCalls)
                {
                    foreach (ADS7Device cachedDevice in attachedDevices)
                        cachedDevice.Dispose();
                    attachedDevices.Clear();
                    return new IHardwareDevice[0];
                }

                //Cleanup unregistered but connected devices
                for (int index = 0; index < attachedDevices.Count; index++)
                {
                    bool foundMatch = false;
                    foreach (String curDevice in currentAttachments)
                    {
                        try
                        {
                            if (curDevice == attachedDevices[index].DevicePath)
                            {
                                foundMatch = true;
                                break;
                            }
                        }
                        catch (Exception) { }
                    }
                    if (!foundMatch)
                    {
                        attachedDevices[index].Dispose();
                        attachedDevices.Remove(attachedDevices[index]);
                        // Steps back so the element shifted into this slot by Remove is checked on
                        // the next pass; without it that element would be skipped.
                        index--;
                    }
                }

                return attachedDevices.ToArray();
            }
        }

        public IHardwareDevice[] AttachedDevicesFromPaths(string[] ConnectedDevicePaths)
        {
            // The given paths are ignored; the result is the same as reading AttachedDevices.
            return AttachedDevices;
        }

        public IHardwareDevice[] GetRegisteredDevices()
        {
            throw new NotSupportedException();
        }

        public IHardwareDevice RegisterDevice(string devicePath)
        {
            throw new NotSupportedException();
        }

        public IHardwareDevice UnregisterDevice(string devicePath)
        {
            throw new NotSupportedException();
        }

        public IHardwareDevice UnregisterDevice(IHardwareDevice hwDevice)
        {
            throw new NotSupportedException();
            }

        bool IHardwareInterface.IsSupportedDevice(string devicePath)
        {
            bool retVal;
            // Case-insensitive substring test on the path; no other check is made.
            retVal = (devicePath.Contains("PID_B440", StringComparison.OrdinalIgnoreCase));//ADS7

            return retVal;
        }

        #endregion
    }
}
