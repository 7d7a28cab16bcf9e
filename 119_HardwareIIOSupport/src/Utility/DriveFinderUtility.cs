/*
 * Finds the drive letter of a USB disk that belongs to the USB device on a given COM port.
 * GetSDPK1Drive enumerates present USB devices through SetupAPI. It picks the first one whose
 * instance id contains a fixed VID/PID string and whose friendly name contains the port, and cuts
 * a serial number out of that device's sibling property. It then queries WMI for USB disk drives
 * whose PNP id contains that serial, follows the disk-to-partition and partition-to-logical-disk
 * associations, and returns the first logical disk name with a trailing backslash.
 * GetStringPropertyForDevice reads each compared property into a string.
 */
namespace Hardware.IIOSupport.Utility
{
    using System;
    using System.Management;
    using System.Runtime.InteropServices;
    using System.Text;

    class DriveFinderUtility
    {
        /// <summary>
        /// Represents a property key for device.
        /// </summary>
        public struct DEVPROPKEY
        {
            public Guid fmtid; // Format id.
            public uint pid;  // Property Id
        }
        public struct SP_DEVICE_INTERFACE_DATA
        {
            public int cbSize;
            public Guid interfaceClassGuid;
            public int flags;
            private UIntPtr reserved;
        }
        public struct SP_DEVINFO_DATA
        {
            /// <summary>
            /// SetupAPI checks this against the structure size, so it is filled from Marshal.SizeOf
            /// before enumeration.
            /// </summary>
            public uint cbSize;
            public Guid ClassGuid;
            public uint DevInst;
            public IntPtr Reserved;
        }

        private DortaTor.Csa.Dialogs.IMessageBoxService messageBoxService;

        private const UInt32 DIGCF_DEFAULT = 0x00000001;
        private const UInt32 DIGCF_PRESENT = 0x00000002;
        private const UInt32 DIGCF_ALLCLASSES = 0x00000004;
        private const UInt32 DIGCF_PROFILE = 0x00000008;
        private const UInt32 DIGCF_DEVICEINTERFACE = 0x00000010;
        private const int INVALID_HANDLE_VALUE = -1;
        private const UInt32 ERROR_NO_MORE_ITEMS = 259U;

        [DllImport(@"setupapi.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SetupDiGetClassDevs([In] IntPtr ClassGuid, [MarshalAs(UnmanagedType.LPTStr)] String Enumerator, IntPtr hwndParent, UInt32 Flags);

        // WinApi call: SetupDiEnumDeviceInfo
        // http://msdn.microsoft.com/en-us/library/windows/desktop/ff551015(v=vs.85).aspx
        [DllImport("setupapi.dll", SetLastError = true)]
        static extern bool SetupDiEnumDeviceInfo(IntPtr deviceInfoSet, uint memberIndex, out SP_DEVINFO_DATA deviceInfoData);

        /// <summary>
        /// Writes the property value into propertyBuffer and reports the value's full byte length
        /// in requiredSize.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern bool SetupDiGetDevicePropertyW(IntPtr deviceInfoSet, [In] ref SP_DEVINFO_DATA DeviceInfoData, [In] ref DEVPROPKEY propertyKey, out uint propertyType, IntPtr propertyBuffer, uint propertyBufferSize, out uint requiredSize, uint flags);

        public string GetSDPK1Drive(string comPort)
        {
            string SDPK1Drive;
            string SDPK1DriveSerialNumber = "";
            // Setup up the property key for the device instance ID
            DEVPROPKEY DEVPKEY_Device_InstanceId = new DEVPROPKEY();
            DEVPKEY_Device_InstanceId.fmtid = new Guid(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57); // {78C34FC8-104A-4ACA-9EA4-524D52996E57}
            DEVPKEY_Device_InstanceId.pid = 256U;

            // Setup up the property key for the device siblings
            DEVPROPKEY DEVPKEY_Device_Siblings = new DEVPROPKEY();
            DEVPKEY_Device_Siblings.fmtid = new Guid(0x434179C5, 0x93FA, 0x4706, 0x97, 0x2C, 0x7B, 0x64, 0x80, 0x08, 0xA5, 0xA7); // {434179C5-93FA-4706-972C-7B648008A5A7}
            DEVPKEY_Device_Siblings.pid = 10U;

            // Setup up the property key for the device friendly name
            DEVPROPKEY DEVPKEY_Device_FriendlyName = new DEVPROPKEY();
            DEVPKEY_Device_FriendlyName.fmtid = new Guid(0xa45c254e, 0xdf1c, 0x4efd, 0x80, 0x20, 0x67, 0xd1, 0x46, 0xa8, 0x50, 0xe0);
            DEVPKEY_Device_FriendlyName.pid = 14U;

            // Prepare the SP_DEVINFO_DATA struct parameter
            SP_DEVINFO_DATA sp = new SP_DEVINFO_DATA();
            sp.cbSize = (uint)Marshal.SizeOf(sp);

            // Lists present devices of all classes under the USB enumerator; DIGCF_ALLCLASSES +
            // DIGCF_PRESENT is 4 + 2 = 6, the same as OR-ing these distinct bits.
            IntPtr devs = SetupDiGetClassDevs(IntPtr.Zero, "USB", IntPtr.Zero, DIGCF_ALLCLASSES + DIGCF_PRESENT);

            // A failed SetupDiGetClassDevs returns INVALID_HANDLE_VALUE, which converts to -1; the
            // SetupAPI search is then skipped and the serial number stays empty.
            if (devs.ToInt64() != INVALID_HANDLE_VALUE)
            {
                uint devIndex = 0;
                // SetupDiEnumDeviceInfo returns false once devIndex passes the last device in the
                // set, which ends the loop.
                while (SetupDiEnumDeviceInfo(devs, devIndex, out sp))
                {
                    // Because of &&, the friendly name is read only when the instance id matches;
                    // Contains means a port "COM1" also matches a name containing "COM10".
                    if (GetStringPropertyForDevice(devs, sp, DEVPKEY_Device_InstanceId).Contains("VID_0456&PID_B66C") && GetStringPropertyForDevice(devs, sp, DEVPKEY_Device_FriendlyName).Contains(comPort))
                    {
                        SDPK1Drive = GetStringPropertyForDevice(devs, sp, DEVPKEY_Device_Siblings).ToUpperInvariant();
                        // The decoded text includes the terminator characters counted in
                        // requiredSize, and this line drops the last one.
                        SDPK1Drive = SDPK1Drive.Substring(0, SDPK1Drive.Length - 1);
                        // Drops the first 22 characters and one more at the end: a 40-character
                        // sibling text trims to 39, then Substring(22, 16) keeps indices 22 to 37.
                        // A text shorter than 23 characters after trimming makes Substring throw.
                        SDPK1DriveSerialNumber = SDPK1Drive.Substring(22, SDPK1Drive.Length - 23);
                        break;
                    }

                    devIndex++;
                }
            }
            // Links the SetupAPI device to a disk through its serial; Contains is case-sensitive
            // against the uppercased serial.
            ManagementObjectSearcher searcher2 = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive WHERE InterfaceType LIKE 'USB%'");
            foreach (ManagementObject drive in searcher2.Get())
            {
                string devID = (string)drive.GetPropertyValue("PNPDeviceID");
                System.Console.WriteLine(devID);
                if (devID.Contains(SDPK1DriveSerialNumber))
                {
                    // ASSOCIATORS OF walks from the disk to its partitions, then from each
                    // partition to its logical disks.
                    foreach (ManagementObject partition in new ManagementObjectSearcher("ASSOCIATORS OF {Win32_DiskDrive.DeviceID='" + drive.Properties["DeviceID"].Value + "'} WHERE AssocClass = Win32_DiskDriveToDiskPartition").Get())
                    {
                        foreach (ManagementObject o in new ManagementObjectSearcher("ASSOCIATORS OF {Win32_DiskPartition.DeviceID='" + partition["DeviceID"] + "'} WHERE AssocClass = Win32_LogicalDiskToPartition").Get())
                        {
                            // Returns at the first logical disk found, so Name "E:" becomes "E:\";
                            // later partitions or disks are not examined.
                            return o["Name"] + @"\";
                        }
                    }
                }
            }
            // Reached when no disk, partition or logical disk matched, and callers receive this
            // text instead of a path or an exception.
            return "Drive Not Found";
        }

        /// <summary>
        /// Gets the string property for device.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="devdata">The <see cref="SP_DEVINFO_DATA"/> instance.</param>
        /// <param name="key">The property key.</param>
        /// <returns>The string value of the property.</returns>
        private static string GetStringPropertyForDevice(IntPtr info, SP_DEVINFO_DATA devdata, DEVPROPKEY key)
        {
            IntPtr buffer = IntPtr.Zero;

            try
            {
                // The buffer has a fixed size of 512 bytes, but requiredSize decides how many
                // bytes are copied and decoded.
                uint buffersize = 512;
                buffer = Marshal.AllocHGlobal((int)buffersize);
                uint proptype;
                uint requiredSize;
                bool result = DriveFinderUtility.SetupDiGetDevicePropertyW(info, ref devdata, ref key, out proptype, buffer, buffersize, out requiredSize, 0);
                byte[] array = new byte[requiredSize];
                System.Runtime.InteropServices.Marshal.Copy(buffer, array, 0, (int)requiredSize);
                int errorNo = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                // Decodes the bytes as UTF-16, so a string property keeps its terminating null
                // character or characters in the result.
                return Encoding.Unicode.GetString(array);
            }
            finally
            {
                // Runs in finally so the unmanaged buffer is released even when the call or the
                // copy throws.
                if (buffer != IntPtr.Zero)
                {
                    // free the memory we allocated
                    Marshal.FreeHGlobal(buffer);
                }
            }
        }
    }
}
