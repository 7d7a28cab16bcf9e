/*
 * Presents a KCU105 board, reached over an FX3 USB link, as an ADS7 series driver. The driver
 * either creates the CSA_USB connection from a device path, in which case it owns and later
 * disposes it, or takes it from the caller, who keeps ownership. Most board features return fixed
 * answers: the FPGA image is always reported as loaded, image download and FRU data are
 * unsupported, and FMC supply control does nothing. Device locking and restart pass straight to
 * the USB object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.KCU105.USB;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.KCU105
{
    public class Driver_KCU105 : Ads7SeriesDriver, IDisposable
    {
        /// <summary>
        /// Static, so every instance shares it, and it stays false after the first Init of any
        /// driver in the process.
        /// </summary>
        private static bool firstInit = true;

        private CSA_USB csaUsb;
        private bool ownsCsaUsb;
        private GeneralDeviceInfo generalDeviceInfo;

        public Driver_KCU105(string devPath)
        {
            csaUsb = new KCU105.USB.CSA_USB(devPath, new EventHandler(CSADisconnected));
            ownsCsaUsb = true;

            Init();
        }

        /// <summary>
        /// A caller-supplied connection leaves ownsCsaUsb false, so Dispose does not dispose it.
        /// </summary>
        public Driver_KCU105(CSA_USB csaUsb)
        {
            this.csaUsb = csaUsb;
            Init();
        }

        public override void Init()
        {
            base.Init();
            // The device info is built from fixed values in code rather than read from the board.
            generalDeviceInfo = new GeneralDeviceInfo()
            {
                FpgaPartNum = "00000000000000",
                HardwareModel = "KCU105",
                HardwareVersion = "X",
                ModelExtension = ".ADS7V",
                NumFMCs = 1
            };

            if (firstInit)
            {
                firstInit = false;
            }
        }

        public override string FriendlyName
        {
            get { return "Driver_KCU105"; }
        }

        public override bool IsFpgaImageLoaded
        {
            get { return true; }
        }

        public override GeneralDeviceInfo GeneralDeviceInfo
        {
            get { return generalDeviceInfo; }
        }

        /// <summary>
        /// Only slot 0 is looked up. It returns the product string of the first evaluation-board
        /// descriptor found, or "Unknown" if there is none, and every other slot gives "None".
        /// </summary>
        public override string GetAttachedModule(int p)
        {
            if (p == 0)
            {
                List<NiDeviceDescriptorFinder.DeviceInfo> devices = NiDeviceDescriptorFinder.GetAllEvalBoardDeviceDescriptors();
                string[] products = devices.Select(t => t.iProduct).ToArray();
                if (products != null && products.Length > 0)
                {
                    return products[0];
                }
            }
            return (((p != 0) ? "None" : "Unknown"));
        }

        public override void LockDevice()
        {
            // Passes 1000 as the timeout argument of the USB lock.
            csaUsb.Lock(1000);
        }

        public override void UnlockDevice()
        {
            csaUsb.Unlock();
        }

        /// <summary>
        /// Handles the disconnect event of a self-created CSA_USB; the body is empty.
        /// </summary>
        private void CSADisconnected(object sender, EventArgs e)
        {
        }


        public override FRU_Collection FRU_Data
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }

        public override eADS7HardwareModel HardwareModel
        {
            get { return eADS7HardwareModel.KCU105_FX3; }
        }

        public override bool SupportsFPGAImageDownload
        {
            get { return false; }
        }

        public override bool EnableFMCSupply()
        {
            return (true);
        }

        public override void DisableFMCSupply()
        {
            return;
        }

        /// <summary>
        /// Sends the restart command, releases the device lock and then blocks the calling thread
        /// for 5 seconds before returning.
        /// </summary>
        public override void RestartDevice()
        {
            // device restart command
            csaUsb.FX3CsrCommand((CSA_USB.fx3_Command)0x8F, addr: 0x00, write: false, data: new byte[4]);
            csaUsb.Unlock();
            System.Threading.Thread.Sleep(5000);
        }

        /// <summary>
        /// Dispose releases the device lock and disposes the USB object if this driver created it.
        /// </summary>
        public void Dispose()
        {
            // The unlock runs whether or not this driver owns the connection.
            UnlockDevice();
            IDisposable usb = csaUsb as IDisposable;
            if (ownsCsaUsb && usb != null)
            {
                usb.Dispose();
            }
        }
    }
}
