using System;
using System.IO;
using DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.Jesd204;
using DortaTor.IXNEBEX.Hardware.SDPH1.Tests;
using DortaTor.IXNEBEX.Interfaces;
using Xunit;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Tests
{
    /// <summary>
    /// The ADS7-series plug-in as the downloader joins it: found in the plug-in folder, asked whether
    /// it supports the path of the unit that the SDP API lists, then registered; the downloader
    /// updates the firmware that the unit asks for and the panel loads the FPGA image.
    /// </summary>
    public class ADS72Tests : IDisposable
    {
        private readonly PluginFolder folder = new PluginFolder();

        public void Dispose()
        {
            folder.Dispose();
        }

        [Fact]
        public void TheUnitOnUsbIsRegisteredWithItsPanelAndAsksForNewerFirmware()
        {
            IHardwareInterface plugin = folder.FindPlugin("ADS72");
            Assert.Empty(plugin.AttachedDevices);

            string path = folder.AttachUnit("ADS7V2 1.5.1000.0 2016-01-01");
            Assert.Single(plugin.AttachedDevices);
            Assert.True(plugin.IsSupportedDevice(path));
            IControllerDevice device = plugin.RegisterDevice(path);
            try
            {
                Assert.Equal("ADS7-V2", device.FriendlyName);
                Assert.IsType<IndividualUnitPlugin>(device.UnitControl());
                var updater = (IFirmwareUpdater)device;
                Assert.True(updater.UpdateRequired);
                Assert.Equal("ADS7-V2.1.5.1440.52.ldr", updater.FirmwareFileName);
            }
            finally
            {
                plugin.UnregisterDevice(device);
            }
        }

        [Fact]
        public void TheFirmwareIsFlashedFromItsFileAndAMissingFileIsReported()
        {
            IHardwareInterface plugin = folder.FindPlugin("ADS72");
            var updater = (IFirmwareUpdater)plugin.RegisterDevice(folder.AttachUnit("ADS7V2 1.5.1000.0 2016-01-01"));
            string image = Path.GetTempFileName();
            try
            {
                Assert.Throws<FileNotFoundException>(() => updater.UpdateFirmware(image + ".missing", true, true));
                Assert.Equal(0, updater.UpdateFirmware(image, true, true));
            }
            finally
            {
                plugin.UnregisterDevice((IControllerDevice)updater);
                File.Delete(image);
            }
        }

        [Fact]
        public void TheFpgaImageIsLoadedAndItsJesd204ModuleBecomesTheConverterInterface()
        {
            IHardwareInterface plugin = folder.FindPlugin("ADS72");
            var device = (Ads7SeriesDevice)plugin.RegisterDevice(folder.AttachUnit("ADS7V2 1.5.1440.52 2017-07-01"));
            string image = Path.GetTempFileName();
            try
            {
                Assert.False(device.LoadFpgaImage(image + ".missing"));
                Assert.False(device.IsFpgaImageLoaded);

                // the identity that the image gives its FPGA: board ADS7-V2, a JESD204 module on FMC 1, built 04/29/16
                device.WriteRegister(0xFF, 0x02);
                device.WriteRegister(0x300, 0x01);
                device.WriteRegister(0xFC, 0x04);
                device.WriteRegister(0xFD, 0x29);
                device.WriteRegister(0xFE, 0x16);
                Assert.True(device.LoadFpgaImage(image));

                Assert.True(device.IsFpgaImageLoaded);
                Assert.Equal("JESD204B", device.CurrentConfiguration);
                Assert.IsType<Ads7SeriesJesd204Core>(device.ConverterInterface);
            }
            finally
            {
                plugin.UnregisterDevice(device);
                File.Delete(image);
            }
        }
    }
}
