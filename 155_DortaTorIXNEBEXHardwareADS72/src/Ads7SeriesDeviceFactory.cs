/*
 * Maps a device path to the matching ADS7 or ADS8 device or driver class by looking for one of
 * four vendor/product id substrings in the path. Ads7SeriesDeviceManager calls CreateDevice once
 * per new path and RemoveDevice when it drops a device; IXNEBEX uses IsAds7SeriesDevice to filter
 * listed paths before asking for devices.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8;
using DortaTor.IXNEBEX.Hardware.ADS72.Utils;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Csa;
using DortaTor.IXNEBEX.Hardware.ADS72.Devices.Device_ADS7;
using DortaTor.IXNEBEX.Hardware.ADS72.Devices.Device_ADS8;

namespace DortaTor.IXNEBEX.Hardware.ADS72
{
    public static class Ads7SeriesDeviceFactory
    {
        /// <summary>
        /// The same four id strings are repeated in IXNEBEX, so adding a board means updating both
        /// lists.
        /// </summary>
        public static readonly string ADS7V1Desc = "VID_0456&PID_B62C";
        public static readonly string ADS7V2Desc = "VID_0456&PID_B62D";
        public static readonly string ADS8V1Desc = "VID_0456&PID_B663";
        public static readonly string ADS8V1Desc2 = "VID_0456&PID_B651";  

        /// <summary>
        /// Only releases the driver from Ads7SeriesDriverManager; disposing the device is left to
        /// the caller.
        /// </summary>
        public static void RemoveDevice(Ads7SeriesDevice device)
        {
            Ads7SeriesDriverManager.Remove(device.Ads7SeriesDriver);
        }

        public static Ads7SeriesDevice CreateDevice(string devPath)
        {
            // The device constructor skips FPGA configuration and FMC supply enable when the P1
            // board's part number is in this exclude list.
            var evalBoardCollection = new FileBasedEvalBoardExcludeCollection(@"IxnebexEvalBoardExclude.txt");
            Ads7SeriesDevice device = null;
            //attempt to communicate with the device
            var deviceController = new DeviceController(devPath);
            // The driver comes from the driver manager, so devices created for the same path share
            // one driver.
            var driver = Ads7SeriesDriverManager.CreateOrGet(devPath);
            var ads7SeriesFirmware = new Interfaces.Firmware(deviceController);

            // Checks run in order; the first id found in the path picks the class.
            if (devPath.Contains(ADS7V1Desc, true))
            {
                device = new Ads7SeriesDeviceAds7V1(driver, new Ads7SeriesIoFactoryBlackfin(deviceController), ads7SeriesFirmware, evalBoardCollection) { DevicePath = devPath };
            }
            else if (devPath.Contains(ADS7V2Desc, true))
            {
                device = new Ads7SeriesDeviceAds7V2(driver, new Ads7SeriesIoFactoryBlackfin(deviceController), ads7SeriesFirmware, evalBoardCollection) { DevicePath = devPath };
            }
            else if (devPath.Contains(ADS8V1Desc, true) || devPath.Contains(ADS8V1Desc2, true))
            {
                // Both ADS8 ids map to the same V1 device class and ADS8 I/O factory.
                device = new Ads7SeriesDeviceAds8V1(driver, new Ads7SeriesIoFactoryADS8(deviceController), ads7SeriesFirmware, evalBoardCollection) { DevicePath = devPath };
            }
            else
            {
                // Unknown paths throw instead of returning null, so callers should filter with
                // IsAds7SeriesDevice first.
                throw new ArgumentException("No device found for: " + devPath);
            }

            return device;
        }

        /// <summary>
        /// Builds a fresh driver on every call with no caching, using the same id checks as
        /// CreateDevice.
        /// </summary>
        public static Ads7SeriesDriver CreateDriver(string devPath)
        {
            Ads7SeriesDriver driver = null;

            //attempt to communicate with the device
            var deviceController = new DeviceController(devPath);
            if (devPath.Contains(ADS7V1Desc, true))
            {
                driver = new ADS7V1Driver(deviceController);
            }
            else if (devPath.Contains(ADS7V2Desc, true))
            {
                driver = new ADS7V2Driver(deviceController);
            }
            else if (devPath.Contains(ADS8V1Desc, true) || devPath.Contains(ADS8V1Desc2, true))
            {
                driver = new ADS8V1Driver(deviceController);
            }
            else
            {
                throw new ArgumentException("No device found for: " + devPath);
            }

            return driver;
        }

        public static bool IsAds7SeriesDevice(string devPath)
        {
            return devPath.Contains(ADS7V1Desc, true) || devPath.Contains(ADS7V2Desc, true) || devPath.Contains(ADS8V1Desc, true) || devPath.Contains(ADS8V1Desc2, true);
        }
    }
}
