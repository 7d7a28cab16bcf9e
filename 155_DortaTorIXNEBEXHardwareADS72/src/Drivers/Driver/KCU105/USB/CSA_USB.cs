/*
 * Static helpers for finding and querying devices through CsaImports before an instance exists.
 * Init registers two device interface GUIDs. ListAllDevices returns the paths of reachable,
 * non-blacklisted devices, and ListAllProductDescriptors returns the product descriptions of
 * devices whose product ID matches EvalBoardPID. GetSerialNumber and the static ControlIn mirror
 * the instance members, but they take the device path as a parameter and wait 1000 on each lock.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.KCU105.USB.sdpApi1;
using System.Runtime.InteropServices;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.KCU105.USB
{
    public partial class CSA_USB : IDisposable
    {
        public static readonly string KCU105Desc = "VID_0456&PID_B662";
        /// <summary>
        /// Includes a trailing NUL because the ProductID string from the native layer is compared
        /// against it exactly.
        /// </summary>
        public static readonly string EvalBoardPID = "28713" + '\0';

        static public void Init()
        {
            SdpErr res;

            try
            {
                byte[] guidBytes = (new Guid("{7EE362C2-A453-4976-A14A-0C6A801AD21C}")).ToByteArray();

                res = CsaImports.AddDeviceGuid(guidBytes);

                byte[] guidBytes2 = (new Guid("{761ED34A-CCFA-416b-94BB-33486DB1F5D5}")).ToByteArray();

                SdpErr res2 = CsaImports.AddDeviceGuid(guidBytes2);
                // Keeps the first failure: if the first GUID fails, its error is kept; otherwise
                // the second result decides.
                if (res == SdpErr.Success)
                    res = res2;

            }
            catch (Exception)
            {
                // Any exception from the native calls is replaced with a generic one.
                throw (new Exception("Could not AddDeviceGuid"));
            }
            if (res != SdpErr.Success)
            {
                throw (new Exception("CsaErr: " + res.ToString()));
            }
        }

        /// <summary>
        /// Devices that vanish during listing (DeviceNotFound) are skipped. Any other error,
        /// including a failed DevLock, throws.
        /// </summary>
        static public string[] ListAllDevices()
        {
            SdpErr res = SdpErr.Success;
            // Room for at most 255 device numbers.
            int[] devArray = new int[255];
            int num;

            res = CsaImports.ListAllDevices(devArray, devArray.Length, out num);

            if (res != SdpErr.Success)
                throw (new Exception("CsaErr: " + res.ToString()));

            List<string> paths = new List<string>();

            for (int i = 0; i < num; i++)
            {
                String outS = "";
                res = CsaImports.DevLock(devArray[i], 1000);
                if (res == SdpErr.Success)
                {
                    res = CsaImports.GetDevInfo(devArray[i], CsaDevInfo.IsBlacklisted, out outS);
                    CsaImports.DevUnlock(devArray[i]);
                }

                if (res == SdpErr.DeviceNotFound)
                    continue; //Device went away.

                if (res != SdpErr.Success)
                    throw (new Exception("CsaErr: " + res.ToString()));

                // IsBlacklisted comes back as text, which Convert.ToBoolean parses, and
                // blacklisted devices are left out.
                if (Convert.ToBoolean(outS))
                    continue;

                res = CsaImports.DevLock(devArray[i], 1000);
                if (res == SdpErr.Success)
                {
                    res = CsaImports.GetDevInfo(devArray[i], CsaDevInfo.DevicePath, out outS);

                    CsaImports.DevUnlock(devArray[i]);
                }

                if (res == SdpErr.DeviceNotFound)
                    continue; //Device went away.

                if (res != SdpErr.Success)
                    throw (new Exception("CsaErr: " + res.ToString()));

                paths.Add(outS);

            }
            return paths.ToArray();
        }

        /// <summary>
        /// Devices that cannot be locked within 1000 are skipped without an error.
        /// </summary>
        static public string[] ListAllProductDescriptors()
        {
            SdpErr res = SdpErr.Success;
            int[] devArray = new int[255];
            int num;

            res = CsaImports.ListAllDevices(devArray, devArray.Length, out num);

            if (res != SdpErr.Success)
                throw (new Exception("CsaErr: " + res.ToString()));

            List<string> paths = new List<string>();
            for (int i = 0; i < num; i++)
            {
                String outS = "";
                res = CsaImports.DevLock(devArray[i], 1000);
                if (res != SdpErr.Success)
                    continue;
                res = CsaImports.GetDevInfo(devArray[i], CsaDevInfo.ProductID, out outS);

                if (outS.Equals(EvalBoardPID))
                {
                    res = CsaImports.GetDevInfo(devArray[i], CsaDevInfo.ProductDesc, out outS);
                    // Trailing NUL characters are trimmed from the description.
                    paths.Add(outS.Trim('\0'));
                }


                CsaImports.DevUnlock(devArray[i]);

            }
            return paths.ToArray();
        }

        static public void CleanUp()
        {
        }

        static public string GetSerialNumber(string devPath)
        {
            string t;
            int dev;
            SdpErr res = CsaImports.DevLock(devPath, out dev, 1000);
            if (res != SdpErr.Success)
                throw (new Exception("CsaErr: " + res.ToString()));

            try
            {
                // Uses the same two-step read of string descriptor 3 as the SerialNumber property.
                byte[] strDesc = ControlIn(devPath, (short)0x80, (short)6, (UInt16)(0x0300 | 3), 0, 2);
                strDesc = ControlIn(devPath, (short)0x80, (short)6, (UInt16)(0x0300 | 3), 0, strDesc[0]);

                t = System.Text.Encoding.Unicode.GetString(strDesc).Substring(1);
                if (res != SdpErr.Success)
                    throw (new Exception("CsaErr: " + res.ToString()));
            }
            finally
            {
                CsaImports.DevUnlock(dev);
            }

            return t;
        }

        /// <summary>
        /// Uses the same little-endian unpacking as the instance ControlIn. Errors propagate after
        /// the finally block unlocks and unpins.
        /// </summary>
        static public byte[] ControlIn(string devPath, Int16 requestType, Int16 request, UInt16 wValue, UInt16 wIndex,
                                           Int16 length)
        {
            byte[] outBytes;
            int dev = -1;
            uint[] outData = new uint[512];
            GCHandle outDataHandle = new GCHandle();
            int transferred = 0;


            outDataHandle = GCHandle.Alloc(outData, GCHandleType.Pinned);
            try
            {
                SdpErr res = CsaImports.DevLock(devPath, out dev, 1000);
                if (res != SdpErr.Success)
                    throw (new Exception(res.ToString()));

                res = CsaImports.ControlTransfer(dev, (byte)requestType, (byte)request, wValue, wIndex,
                                                 outDataHandle.AddrOfPinnedObject(), length, out transferred);

                if (res != SdpErr.Success)
                    throw (new Exception(res.ToString()));
            }
            finally
            {
                CsaImports.DevUnlock(dev);
                outDataHandle.Free();

            }
            outBytes = new byte[transferred];
            int j = 0;
            for (int i = 0; i < transferred; i++)
            {
                outBytes[i] = (byte)(outData[j] >> i % 4 * 8 & 0xFF);
                if (i % 4 == 3)
                {
                    j++;
                }
            }
            return outBytes;
        }

    }
}
