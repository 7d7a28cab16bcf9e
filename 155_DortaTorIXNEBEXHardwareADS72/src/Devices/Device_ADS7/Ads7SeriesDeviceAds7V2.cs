/*
 * Describes the ADS7-V2 board and its two-stage flash update. If the running firmware version is
 * below 1.0, UpdateFirmware first programs the bundled flash-foundation image. It holds
 * ResetPending true while that image is written. A nonzero result from that step ends the update.
 * Only afterwards does it optionally reset the board and program the requested file.
 * ConfigureForImage picks a JESD204 or LVDS converter core from the image type name and throws for
 * anything else.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Hardware.ADS72.Devices;
using DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.Lvds;
using DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.Jesd204;
using DortaTor.IXNEBEX.Hardware.ADS72.Utils;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Devices.Device_ADS7
{
    public class Ads7SeriesDeviceAds7V2 : Ads7SeriesDevice
    {
        /// <summary>
        /// Boards whose current firmware is older than this version still need the foundation image
        /// before a normal update.
        /// </summary>
        private static readonly Version ADS7V2MinFlashVersion = new Version(1, 0);

        /// <summary>
        /// These four numbers are the same ones that appear in FirmwareFileName.
        /// </summary>
        public override Version MinFirmwareVersion { get; } = new Version(1, 5, 1440, 52);

        public Ads7SeriesDeviceAds7V2(Ads7SeriesDriver ads7SeriesDriver, IAds7SeriesIoFactory ads7SeriesIoFactory, 
            IHardwareFirmware firmware, IEvalBoardExcludeCollection evalBoardExcludeListCollection) : base(ads7SeriesDriver, ads7SeriesIoFactory, firmware, evalBoardExcludeListCollection) { }

        public override string FriendlyName
        {
            get
            {
                return "ADS7-V2";
            }
        }

        public override DateTime MinFirmwareDate
        {
            get
            {
                return Convert.ToDateTime("Jun 13 2017 14:25:14", CultureInfo.InvariantCulture);
            }
        }

        public override string FirmwareFileName
        {
            get
            {
                return "ADS7-V2.1.5.1440.52.ldr";
            }
        }

        public override int UpdateFirmware(string firmwareFileName, bool checkResetFirst, bool resetWhenDone)
        {
            if (!File.Exists(firmwareFileName))
            {
                throw new FileNotFoundException("Can't locate FW file: " + firmwareFileName);
            }

            var deviceController = ((Drivers.Driver.ADS7.ADS7V2Driver)Ads7SeriesDriver).CsaUsb;
            // For this device we must update the "flash-foundation" image first. Then, once complete, we can download the
            // desired firmware file.
            // Flash-foundation is a base image that allows us to update the flash directly via USB.
            if (Firmware.Version < ADS7V2MinFlashVersion)
            {
                // The foundation image is looked up by a fixed name, separate from the
                // firmwareFileName argument checked above.
                string foundationFile = this.FindFirmwarePath("ADS7-V2_foundation.ldr");
                // ResetPending stays true only while the foundation image is written; the finally
                // clears it even if ProgramFlash throws or returns an error.
                ResetPending = true;
                try
                {
                    // Perform the additional update required for this basic v2 hardware.
                    int errorCode = deviceController.ProgramFlash(foundationFile, true, true);
                    // A failed foundation write stops the update here, so the main image is never
                    // attempted on top of it.
                    if (errorCode != 0)
                    {
                        return errorCode;
                    }
                }
                finally
                {
                    ResetPending = false;
                }
            }

            // do the main update
            if (checkResetFirst)
            {
                // This optional reset comes after any foundation step, right before the main image
                // is programmed.
                deviceController.ResetBoard();
            }
            return deviceController.ProgramFlash(firmwareFileName, resetWhenDone, true);
        }

        public override void ConfigureForImage(string imageType)
        {
            // JESD204 is tested first, so an image type containing both "jesd204" and "lvds" gets
            // the JESD204 core.
            if (imageType.ToLowerInvariant().Contains("jesd204"))
            {
                ConverterInterface = new Ads7SeriesJesd204Core(this);
                return;
            }

            if (imageType.ToLowerInvariant().Contains("lvds"))
            {
                ConverterInterface = new Lvds(this);
                return;
            }

            // Unlike the V1 board, this board throws a plain Exception for an unrecognised image
            // type.
            throw new Exception("Unknown image type: " + imageType);
        }
    }
}
