/*
 * Describes the ADS7-V1 board: its display name, the oldest accepted firmware build date, the
 * bundled firmware file name, and how flash updates and converter-core selection are done.
 * UpdateFirmware checks that the file exists, reaches the USB controller through the V1 driver,
 * optionally resets the board, then programs flash. ConfigureForImage attaches a JESD204 converter
 * core only when the image type mentions "jesd204"; any other image type throws.
 */
using System;
using System.Globalization;
using System.IO;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Hardware.ADS72.Devices;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7;
using DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.Jesd204;
using DortaTor.IXNEBEX.Hardware.ADS72.Utils;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Devices.Device_ADS7
{
    public class Ads7SeriesDeviceAds7V1 : Ads7SeriesDevice
    {
        public Ads7SeriesDeviceAds7V1(Ads7SeriesDriver ads7SeriesDriver, IAds7SeriesIoFactory ads7SeriesIoFactory, 
            IHardwareFirmware firmware, IEvalBoardExcludeCollection evalBoardExcludeListCollection) : base(ads7SeriesDriver, ads7SeriesIoFactory, firmware, evalBoardExcludeListCollection) { }

        public override string FriendlyName
        {
            get
            {
                return "ADS7-V1";
            }
        }

        public override DateTime MinFirmwareDate
        {
            get
            {
                // The invariant culture makes the "Oct" month abbreviation parse the same on any
                // machine locale.
                return Convert.ToDateTime("Oct 29 2014 11:02:55", CultureInfo.InvariantCulture);
            }
        }

        public override string FirmwareFileName
        {
            get
            {
                return "ads7_v1_rev17.ads7ldr.gz";
            }
        }

        public override int UpdateFirmware(string firmwareFileName, bool checkResetFirst, bool resetWhenDone)
        {
            if (!File.Exists(firmwareFileName))
            {
                throw new FileNotFoundException("Can't locate FW file: " + firmwareFileName);
            }

            // The direct cast throws InvalidCastException if the base driver is not an
            // ADS7V1Driver, so this device must be built with that driver.
            var deviceController = ((ADS7V1Driver)Ads7SeriesDriver).CsaUsb;
            if (checkResetFirst)
            {
                deviceController.ResetBoard();
            }
            // resetWhenDone decides whether the board reboots after programming; it reconnects
            // afterwards.
            return deviceController.ProgramFlash(firmwareFileName, resetWhenDone, true);
        }

        public override void ConfigureForImage(string imageType)
        {
            // The match ignores case and looks for a substring, so "ADS7_JESD204B" selects this
            // core; a null imageType throws NullReferenceException here.
            if (imageType.ToLowerInvariant().Contains("jesd204"))
            {
                ConverterInterface = new Ads7SeriesJesd204Core(this);
                return;
            }

            // Callers see NotSupportedException for an unrecognised image type on this board.
            throw new NotSupportedException("Unknown image type: " + imageType);
        }
    }
}
