using System;
using System.Collections.Generic;

using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.DPGIO
{
    /// <summary>
    /// IXNEBEX Hardware Interface and DPGIO device enumerator.
    /// </summary>
    /// <remarks>
    /// Device Name: IXNEBEX IO
    /// Supported Devices: DPGIO Boards
    /// Device Path:[USB\\VID_????&PID_????\\SERIAL#]
    /// Hardware Interface: IFace:Always "USB"; Protocol: Always "RAW"
    /// </remarks>
    public class IXNEBEX : IHardwareInterface
    {
        #region Member Variables
        /// <summary>
        /// Cache of boards found on earlier enumerations. AttachedDevices prunes it against the
        /// current VISA resource list and adds new entries, so device objects persist while a board
        /// stays connected.
        /// </summary>
        private List<DPGIODevice> attachedDevices = new List<DPGIODevice>();
        #endregion

        #region IHardwareInterface Properties
        public string FriendlyName
        {
            get
            {
                return "AD-DPGIOZ Interface";
            }
        }

        public IHardwareDevice[] AttachedDevices
        {
            get
            {
                // Starts empty so that a search returning nothing leaves no stale entries: the
                // loop below then removes every cached device.
                string[] deviceStrings = new string[0];

                try
                {
                    // Try to find all the AD-DPGIO boards connected on USB using NI VISA
                    deviceStrings = NationalInstruments.VisaNS.ResourceManager.GetLocalManager().FindResources("USB?*::0x0456::0x7027::?*::RAW");
                }
                catch (ArgumentException) // AD-DPGIO is not supported in this version of NI VISA or NI VISA CLR.
                {
                    // Without VISA support no board can be reached, so the cache is emptied as
                    // well as returning an empty array.
                    attachedDevices.Clear();
                    return new IHardwareDevice[0];
                }

                // If a device previously in the list is present, but no longer
                // found, remove it from the list.

                for (int i = 0; i < attachedDevices.Count; ++i)
                {
                    bool found = false;

                    // find the device object in the devString array
                    foreach (string devString in deviceStrings)
                    {
                        // Matching is by exact VISA resource string, so the same board reported
                        // under a different resource name counts as a new device.
                        if (devString == attachedDevices[i].VISA_Resource)
                        {
                            found = true;
                            break;
                        }
                    }

                    // If not found remove it from the list
                    if (!found)
                    {
                        // Removing while iterating forward shifts later items down, so the index
                        // must step back to avoid skipping the next item.
                        attachedDevices.Remove(attachedDevices[i]);
                        i--;    // Since we removed an item from the list, the 'i' index is now off by one and must be fixed.
                    }
                }

                // Add newly discovered devices to the list
                foreach (string devString in deviceStrings)
                {
                    // A board that fails to construct is reported and skipped. The remaining
                    // boards are still added, so one bad board does not hide the others.
                    try
                    {
                        // Create a IXNEBEX device using the VISA device name.  Devices are unique based
                        // on the VISA device name, so duplicates will not be a problem.
                        DPGIODevice newDev = new DPGIODevice(devString);

                        // Make sure the device will have a unique value
                        if (!attachedDevices.Contains(newDev))
                            attachedDevices.Add(newDev);
                    }
                    catch (Exception e)
                    {
                        // This shows a modal dialog from inside a property getter, so reading
                        // AttachedDevices can block until the user closes it. One dialog appears
                        // per failing board on every enumeration.
                        System.Windows.Forms.MessageBox.Show(  e.Message, 
                                                                "Error Loading DPGIO", 
                                                                System.Windows.Forms.MessageBoxButtons.OK, 
                                                                System.Windows.Forms.MessageBoxIcon.Warning);
                    }
                }

                // Return an array of all the devices available
                return attachedDevices.ToArray();
            }
        }

        #endregion

        #region IHardwareInterface Methods

        /// <summary>
        /// A null or empty path list means a full search. Otherwise any path naming the supported
        /// VID/PID falls back to a full search. If no path matches, the cache is cleared and an
        /// empty array is returned.
        /// </summary>
        public IHardwareDevice[] AttachedDevicesFromPaths(string[] ConnectedDevicePaths)
        {
            // If the list is empty, search for all connected devices
            if (ConnectedDevicePaths == null || ConnectedDevicePaths.Length == 0)
            {
                return AttachedDevices;
            }

            // Otherwise search the enumerated connected
            foreach (String path in ConnectedDevicePaths)
            {
                // Currently, we are only supporting the device with VID_0456&PID_7027.  The
                // back slashes in the path are expected to be escaped.
                if (path.Contains("USB\\\\VID_0456&PID_7027\\\\"))
                {
                    // We do not currently know how or even if we can support this
                    // directed method at the moment.  For now we will rely on the 
                    // behaviors of the AttachedDevices method.
                    return AttachedDevices;
                }
            }
            // No requested path names a supported board, so previously cached devices are dropped.
            attachedDevices.Clear();
            return new IHardwareDevice[0];
        }

        /// <summary>
        /// Registration and explicit support checks are not offered; callers must use
        /// AttachedDevices or AttachedDevicesFromPaths.
        /// </summary>
        bool IHardwareInterface.IsSupportedDevice(string devicePath)
        {
            throw new NotSupportedException();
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
        #endregion
    }
}
