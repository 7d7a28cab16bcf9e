using System;
using System.IO;
using DortaTor.IXNEBEX.Hardware.SDPH1.Tests;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.IoExtensions;
using Xunit;

namespace DortaTor.IXNEBEX.Hardware.ADS9.Tests
{
    /// <summary>
    /// The ADS9 plug-in as the downloader joins it: found in the plug-in folder, asked whether it
    /// supports the path of the unit that the SDP API lists, then registered; its eval boards reach
    /// the FPGA through the device's register and memory IO.
    /// </summary>
    public class ADS9Tests : IDisposable
    {
        private readonly PluginFolder folder = new PluginFolder();

        public void Dispose()
        {
            folder.Dispose();
        }

        [Fact]
        public void TheUnitOnUsbAndTheSimulatorAreRegisteredWithTheirPanels()
        {
            IHardwareInterface plugin = folder.FindPlugin("ADS9");
            Assert.Empty(plugin.AttachedDevices);

            string path = folder.AttachUnit("ADS9V2");
            Assert.Single(plugin.AttachedDevices);
            Assert.True(plugin.IsSupportedDevice(path));
            IControllerDevice device = plugin.RegisterDevice(path);
            IControllerDevice simulator = plugin.RegisterDevice("Ads9SeriesDeviceAds9V2_Sim");
            try
            {
                Assert.Equal("ADS9-V2", device.FriendlyName);
                Assert.Equal("ADS9-V2", simulator.FriendlyName);
                Assert.IsType<IndividualUnitPlugin>(device.UnitControl());
                Assert.Equal(2, plugin.GetRegisteredDevices().Length);
            }
            finally
            {
                plugin.UnregisterDevice(device);
                plugin.UnregisterDevice(simulator);
            }
        }

        [Fact]
        public void TheFpgaImageIsLoadedFromItsFileAndTheFpgaAnswersThroughRegisterAndMemoryIo()
        {
            IHardwareInterface plugin = folder.FindPlugin("ADS9");
            var device = (Ads9SeriesDevice)plugin.RegisterDevice(folder.AttachUnit("ADS9V1"));
            string image = Path.GetTempFileName();
            try
            {
                Assert.Throws<FileNotFoundException>(() => device.LoadFpgaImage(image + ".missing"));
                Assert.False(device.IsFpgaImageLoaded);
                Assert.True(device.LoadFpgaImage(image));
                Assert.True(device.IsFpgaImageLoaded);

                device.FpgaRegisterIo.WriteRegisters(0x100, 0xCAFE0001, 0x2);
                device.WriteRegister(0x102, 0x33);
                Assert.Equal(new uint[] { 0xCAFE0001, 0x2, 0x33 }, device.FpgaRegisterIo.ReadRegisters(0x100, 3));
                Assert.Equal(0x2u, device.ReadRegister(0x101));
            }
            finally
            {
                plugin.UnregisterDevice(device);
                File.Delete(image);
            }
        }
    

        [Fact]
        public void AVectorWrittenThroughTheMemoryIoLiesInThePatternMemoryStream()
        {
            IHardwareInterface plugin = folder.FindPlugin("ADS9");
            var device = (Ads9SeriesDevice)plugin.RegisterDevice(folder.AttachUnit("ADS9V2"));
            try
            {
                // the bytes of a vector, as the eval boards' memory writers hand them over (four to a word)
                device.FpgaMemoryIo.WriteMemoryBytes(0, new byte[] { 0x01, 0x00, 0xFF, 0x7F, 0x00, 0x80, 0x34, 0x12, 0xFE, 0xFF, 0x02, 0x00 });

                // the pattern memory's AXI stream (0x0C018000), read back through the unit
                Assert.Equal(new uint[] { 0x7FFF0001, 0x12348000, 0x0002FFFE }, device.FpgaMemoryIo.ReadMemory(0x0C018000, 3));
            }
            finally
            {
                plugin.UnregisterDevice(device);
            }
        }
    }
}
