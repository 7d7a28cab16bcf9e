/*
 * Exposes USB boards with vendor 0x0456 and product 0x0723 to a hardware-interface host, also
 * through COM. Discovery asks the local VISA resource manager for matching raw USB resources and
 * reconciles the answer with a cached list: it drops boards that vanished and builds an
 * IXNEBEX2Device for each new path. Registration keeps a separate dictionary keyed by resource
 * path under a lock, and unregistering disposes the device. EvalBoardComboBoxItem pairs an
 * interface with a board reference so a list control shows the board's display name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Vector.Common;
using NationalInstruments.VisaNS;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DortaTor.IXNEBEX.Hardware.IXNEBEX2
{
    /// <summary>
    /// Holds an interface and a board reference together; ToString supplies the text shown for the
    /// item, taken from the board's DisplayName.
    /// </summary>
    class EvalBoardComboBoxItem
    {
        private EvalBoardRef dev;
        private IEvalBoardInterface ifce;

        public EvalBoardComboBoxItem(IEvalBoardInterface iface, EvalBoardRef device)
        {
            dev = device;
            ifce = iface;
        }

        public override string ToString()
        {
            return dev.DisplayName;
        }

        public IEvalBoardInterface Interface
        {
            get { return ifce; }
        }

        public EvalBoardRef Device
        {
            get { return dev; }
        }
    }

    /// <summary>
    /// The fixed Guid and ProgId give COM clients a stable identity, and AutoDual exposes the
    /// public members for both early and late binding.
    /// </summary>
    [Guid("DF23EFA0-310A-4a1e-9CA5-0A8562A5B169")]
    [ProgId("DortaTor.IXNEBEX2")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class IXNEBEX : IHardwareInterface
    {
        #region Properties

        public string FriendlyName
        {
            get { return "IXNEBEX2 Interface"; }
        }

        public IHardwareDevice[] AttachedDevices
        {
            get
            {
                string[] DevList = new string[0];
                try
                {
                    // The "?*" parts match any board number and serial, so every raw USB resource
                    // with this vendor and product pair is returned.
                    DevList = ResourceManager.GetLocalManager().FindResources("USB?*::0x0456::0x0723::?*::RAW");
                }
                catch (ArgumentException)
                {
                    // An ArgumentException from the search is treated as no boards present, so the
                    // cache is emptied too.
                    attachedDevices.Clear();
                    return new IHardwareDevice[0];
                }

                bool deviceHere = false;
                // Removing while walking forward needs i-- so the element that shifts into slot i
                // is still checked. With [A,B,C] and B gone at i=1, i drops to 0 and the loop
                // moves on to C at 1.
                for (int i = 0; i < attachedDevices.Count; i++)
                {
                    deviceHere = false;
                    foreach (string path in DevList)
                    {
                        if (path == attachedDevices[i].VISA_Resource)
                        {
                            deviceHere = true;
                            break;
                        }
                    }

                    if (!deviceHere)
                    {
                        attachedDevices.Remove(attachedDevices[i]);
                        i--;
                    }
                }

                // Only paths not yet cached get a new IXNEBEX2Device, so a board already in the list
                // keeps its instance across repeated reads of this property.
                foreach (string path in DevList)
                {
                    try
                    {
                        deviceHere = false;
                        foreach (IXNEBEX2Device d in attachedDevices)
                        {
                            if (d.VISA_Resource == path)
                            {
                                deviceHere = true;
                            }
                        }
                        if (!deviceHere)
                        {
                            attachedDevices.Add(new IXNEBEX2Device(path));
                        }
                    }
                    catch (Exception e)
                    {
                        // A board whose constructor throws is reported in a warning box and left
                        // out, and the remaining paths are still processed.
                        MessageBox.Show(e.Message, "Error Loading IXNEBEX2", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                return attachedDevices.ToArray();
            }
        }

        public IHardwareDevice[] AttachedDevicesFromPaths(string[] ConnectedDevicePaths)
        {
            // With no paths given, this falls back to a full VISA scan.
            if (ConnectedDevicePaths == null || ConnectedDevicePaths.Length == 0)
            {
                return AttachedDevices;
            }

            List<string> DevicePaths = new List<string>();
            foreach (string s in ConnectedDevicePaths)
            {
                // The literal holds doubled backslashes, so it matches only paths written with
                // escaped separators. One match is enough to trigger a full scan; otherwise the
                // cache is cleared without querying VISA.
                if (s.Contains("USB\\\\VID_0456&PID_0723\\\\"))
                {
                    return AttachedDevices;
                }
            }
            attachedDevices.Clear();
            return new IHardwareDevice[0];
        }

        public IHardwareDevice[] GetRegisteredDevices()
        {
            lock (lockObject)
            {
                // Need to make sure to return a new array here
                // so that an iteration through the array is not
                // affected by external modifications to the list
                // of registered devices
                return registeredDevices.Values.ToArray();
            }
        }

        #endregion

        #region Public Methods

        public IHardwareDevice RegisterDevice(string devicePath)
        {
            lock (lockObject)
            {
                // A duplicate path throws before any device is built. A constructor exception
                // propagates, so the dictionary is only changed on success.
                if (registeredDevices.ContainsKey(devicePath))
                    throw new Exception("The device " + devicePath + " has already been registered");
                IXNEBEX2Device dev0 = null;
                try
                {
                    dev0 = new IXNEBEX2Device(devicePath);
                }
                catch (Exception)
                {
                    throw;
                }
                registeredDevices.Add(devicePath, dev0);
                return dev0;
            }
        }

        public IHardwareDevice UnregisterDevice(string devicePath)
        {
            lock (lockObject)
            {
                if (!registeredDevices.ContainsKey(devicePath))
                    throw new Exception("The device " + devicePath + " has not been registered. No device to remove.");

                IXNEBEX2Device dev0 = registeredDevices[devicePath];
                // The device is disposed before removal, and the caller receives the disposed
                // instance.
                dev0.Dispose();
                registeredDevices.Remove(devicePath);

                return dev0;
            }
        }

        public IHardwareDevice UnregisterDevice(IHardwareDevice hwDevice)
        {
            lock (lockObject)
            {
                // A device of any other type throws InvalidCastException. Locking again inside the
                // same thread does not block, because Monitor locks are reentrant.
                return UnregisterDevice(((IXNEBEX2Device)hwDevice).VISA_Resource);
            }
        }

        public bool IsSupportedDevice(string devicePath)
        {
            // This is an ordinal, case-sensitive substring test against the same vendor and
            // product text used in the scan pattern.
            return devicePath.Contains(IXNEBEX2Desc);
        }

        #endregion

        #region Private Variables

        /// <summary>
        /// Holds the boards from the last scan. It is separate from registeredDevices, so one path
        /// can have two distinct IXNEBEX2Device instances.
        /// </summary>
        private List<IXNEBEX2Device> attachedDevices = new List<IXNEBEX2Device>();
        private Dictionary<string, IXNEBEX2Device> registeredDevices = new Dictionary<string, IXNEBEX2Device>();
        private object lockObject = new object();
        private static readonly string IXNEBEX2Desc = "0x0456::0x0723";

        #endregion
    }
}
