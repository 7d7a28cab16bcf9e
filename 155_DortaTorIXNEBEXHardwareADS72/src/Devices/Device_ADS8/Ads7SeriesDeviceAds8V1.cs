/*
 * Describes the ADS8-V1 board: its display name, the oldest accepted firmware build date, its
 * firmware image name, flash updating and converter-core selection. UpdateFirmware makes sure the
 * file exists and gets the USB controller from the ADS8 driver. It optionally resets the board and
 * then programs flash in a single step. ConfigureForImage accepts only image types containing
 * "jesd204", ignoring case, and attaches the ADS8 JESD204 core; any other name throws.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Hardware.ADS72.Devices;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8;
using DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.Jesd204;
using DortaTor.IXNEBEX.Hardware.ADS72.Utils;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Devices.Device_ADS8
{
    public class Ads7SeriesDeviceAds8V1 : Ads7SeriesDevice
    {
        public Ads7SeriesDeviceAds8V1(Ads7SeriesDriver ads7SeriesDriver, IAds7SeriesIoFactory ads7SeriesIoFactory, 
            IHardwareFirmware firmware, IEvalBoardExcludeCollection evalBoardExcludeListCollection) : base(ads7SeriesDriver, ads7SeriesIoFactory, firmware, evalBoardExcludeListCollection) { }

        public override string FriendlyName
        {
            get
            {
                return "ADS8-V1";
            }
        }

        public override DateTime MinFirmwareDate
        {
            get
            {
                // The invariant culture lets the "Aug" month abbreviation parse regardless of the
                // machine locale.
                return Convert.ToDateTime("Aug 15 2017 14:15:10", CultureInfo.InvariantCulture);
            }
        }

        public override string FirmwareFileName
        {
            get
            {
                return "ADS8-V1.img";
            }
        }

        public override int UpdateFirmware(string firmwareFileName, bool checkResetFirst, bool resetWhenDone)
        {
            if (!File.Exists(firmwareFileName))
            {
                throw new FileNotFoundException("Can't locate FW file: " + firmwareFileName);
            }

            // The cast throws InvalidCastException unless this device was built with an
            // ADS8Driver.
            var deviceController = ((ADS8Driver)Ads7SeriesDriver).CsaUsb;
            if(checkResetFirst)
            {
                deviceController.ResetBoard();
            }
            // resetWhenDone decides whether the board reboots after programming; it reconnects
            // afterwards.
            return deviceController.ProgramFlash(firmwareFileName, resetWhenDone, true);
        }

        public override void ConfigureForImage(string imageType)
        {
            // The test ignores case and looks for a substring; a null imageType throws
            // NullReferenceException before any comparison.
            if (imageType.ToLowerInvariant().Contains("jesd204"))
            {
                ConverterInterface = new Ads8SeriesJesd204Core(this);
                return;
            }

            throw new Exception("Unknown image type: " + imageType);
        }
    }
}
