/*
 * Drives the ADS7-V2 plug-in end to end over a simulated unit: registration and firmware update,
 * FPGA image loading, JESD204 vector download and capture, and an LVDS download that fails. Each
 * test attaches a unit through PluginFolder, registers it, and unregisters it in a finally block
 * so no device stays registered. Before a load, the tests write the FPGA's identity registers,
 * since the converter core the device exposes follows them. Downloaded data is read back through
 * the device's own memory IO and decoded with the receive chain to compare with what went in.
 */
using System;
using System.IO;
using System.Linq;
using DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
using DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.Jesd204;
using DortaTor.IXNEBEX.Hardware.SDPH1.Tests;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Vector.Common.VectorChunker;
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
        /// <summary>
        /// xUnit builds a new instance of the class for each test and calls Dispose afterwards, so
        /// every test gets a fresh folder that is torn down after it.
        /// </summary>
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

            // The unit reports firmware 1.5.1000.0, older than the 1.5.1440.52 in the file name
            // expected below, so an update is due.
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
            // GetTempFileName creates an empty file, which is enough as the firmware image. The
            // same path with .missing appended does not exist.
            string image = Path.GetTempFileName();
            try
            {
                Assert.Throws<FileNotFoundException>(() => updater.UpdateFirmware(image + ".missing", true, true));
                // An existing file, even an empty one, gives a return value of 0.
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
                // A missing image makes the load return false rather than throw, and leaves no
                // image loaded.
                Assert.False(device.LoadFpgaImage(image + ".missing"));
                Assert.False(device.IsFpgaImageLoaded);

                // the identity that the image gives its FPGA: board ADS7-V2, a JESD204 module on FMC 1, built 04/29/16
                device.WriteRegister(0xFF, 0x02);
                device.WriteRegister(0x300, 0x01);
                device.WriteRegister(0xFC, 0x04);
                device.WriteRegister(0xFD, 0x29);
                device.WriteRegister(0xFE, 0x16);
                // The load takes the converter core from these registers. 0x300 set to 0x01 gives
                // a JESD204 core here, and 0x02 in the LVDS test below gives an LVDS one.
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
        [Fact]
        public void AVectorDownloadedThroughTheJesd204CoreLiesInThePatternMemoryAsItsLanesCarryIt()
        {
            IHardwareInterface plugin = folder.FindPlugin("ADS72");
            var device = (Ads7SeriesDevice)plugin.RegisterDevice(folder.AttachUnit("ADS7V2 1.5.1440.52 2017-08-01"));
            string image = Path.GetTempFileName();
            try
            {
                device.WriteRegister(0xFF, 0x02);
                device.WriteRegister(0x300, 0x01);
                device.WriteRegister(0xFC, 0x04);
                device.WriteRegister(0xFD, 0x29);
                device.WriteRegister(0xFE, 0x16);
                Assert.True(device.LoadFpgaImage(image));
                IJESD204CoreInterfaceTx tx = ((IJESD204Core)device.ConverterInterface).Tx;
                // These are the link parameters the decode below uses too, with N added as 16.
                tx.M = 2; tx.L = 1; tx.F = 4; tx.S = 1; tx.Np = 16;
                ushort[][] samples =
                {
                    Enumerable.Range(0, 64).Select(i => (ushort)(i * 1021)).ToArray(),
                    Enumerable.Range(0, 64).Select(i => (ushort)(0xFFFF - i * 7)).ToArray()
                };

                // Each converter's samples go in as their own chunker, in the same order as the
                // array.
                tx.DownloadVector(samples.Select(s => (IVectorChunker)new DataChunker(s)).ToArray());

                // the memory of FMC 1's transmit DDR, read back through the unit as its capture would
                byte[] memory = device.Ads7SeriesIoFactory.CreateMemIo(device.Ads7SeriesIoFactory.CreateRegIo(0x100), 0).ReadMemory(0, 256);
                var link = new Jesd204Params { M = 2, L = 1, F = 4, S = 1, N = 16, Np = 16 };
                // Decoding with the same link parameters must return the samples, so download and
                // capture agree on the memory layout.
                Assert.Equal(samples, (ushort[][])new SamplesRx(new FramesRx(new LaneConverterRx(link, memory))).FormatData());
            }
            finally
            {
                plugin.UnregisterDevice(device);
                File.Delete(image);
            }
        }

        [Fact]
        public void AVectorLongerThanOneChunkEndsInThePatternMemoryWhereItsSamplesEnd()
        {
            IHardwareInterface plugin = folder.FindPlugin("ADS72");
            var device = (Ads7SeriesDevice)plugin.RegisterDevice(folder.AttachUnit("ADS7V2 1.5.1440.52 2017-08-01"));
            string image = Path.GetTempFileName();
            try
            {
                device.WriteRegister(0xFF, 0x02);
                device.WriteRegister(0x300, 0x01);
                device.WriteRegister(0xFC, 0x04);
                device.WriteRegister(0xFD, 0x29);
                device.WriteRegister(0xFE, 0x16);
                Assert.True(device.LoadFpgaImage(image));
                IJESD204CoreInterfaceTx tx = ((IJESD204Core)device.ConverterInterface).Tx;
                tx.M = 2; tx.L = 1; tx.F = 4; tx.S = 1; tx.Np = 16;
                // one full chunk of 16384 samples per converter and a last one of 64
                ushort[][] samples =
                {
                    Enumerable.Range(0, 16448).Select(i => (ushort)(i * 1021)).ToArray(),
                    Enumerable.Range(0, 16448).Select(i => (ushort)(0xFFFF - i * 7)).ToArray()
                };

                tx.DownloadVector(samples.Select(s => (IVectorChunker)new DataChunker(s)).ToArray());

                // the last chunk, 64 samples of both converters, is 256 bytes after the first 65536
                byte[] memory = device.Ads7SeriesIoFactory.CreateMemIo(device.Ads7SeriesIoFactory.CreateRegIo(0x100), 0).ReadMemory(65536, 512);
                var link = new Jesd204Params { M = 2, L = 1, F = 4, S = 1, N = 16, Np = 16 };
                var last = (ushort[][])new SamplesRx(new FramesRx(new LaneConverterRx(link, memory.Take(256).ToArray()))).FormatData();
                Assert.Equal(samples.Select(s => s.Skip(16384).ToArray()).ToArray(), last);
                // Memory past the vector's end reads zero, so nothing was written beyond the last
                // sample.
                Assert.All(memory.Skip(256), b => Assert.Equal(0, b));
            }
            finally
            {
                plugin.UnregisterDevice(device);
                File.Delete(image);
            }
        }

        [Fact]
        public void AVectorDownloadThroughTheLvdsCoreThatFailsRaisesTheErrorEventInsteadOfTheCompletedOne()
        {
            IHardwareInterface plugin = folder.FindPlugin("ADS72");
            var device = (Ads7SeriesDevice)plugin.RegisterDevice(folder.AttachUnit("ADS7V2 1.5.1440.52 2017-08-01"));
            string image = Path.GetTempFileName();
            try
            {
                // an LVDS module on FMC 1
                device.WriteRegister(0xFF, 0x02);
                device.WriteRegister(0x300, 0x02);
                device.WriteRegister(0xFC, 0x04);
                device.WriteRegister(0xFD, 0x29);
                device.WriteRegister(0xFE, 0x16);
                Assert.True(device.LoadFpgaImage(image));
                var lvds = Assert.IsAssignableFrom<ILvds>(device.ConverterInterface);
                Exception error = null;
                bool completed = false;
                // Both handlers set the same event, so the wait ends on whichever event is raised
                // first, and the flags then show which one it was.
                var done = new System.Threading.ManualResetEventSlim();
                lvds.DownloadDataVectorError += ex => { error = ex; done.Set(); };
                lvds.DownloadDataVectorAsyncCompleted += () => { completed = true; done.Set(); };

                // a sample too large for the 16-bit words of the pattern memory
                lvds.DownloadDataVectorAsync(new double[,] { { 1e10, 0 }, { 0, 0 } });

                // The download runs asynchronously, and the 10-second limit keeps a download that
                // never ends from stalling the test.
                Assert.True(done.Wait(10000));
                // 1e10 does not fit a 16-bit word, and the OverflowException reaches the error
                // event rather than the caller.
                Assert.IsType<OverflowException>(error);
                Assert.False(completed);
            }
            finally
            {
                plugin.UnregisterDevice(device);
                File.Delete(image);
            }
        }

        [Fact]
        public void ACaptureOfTwelveBitSamplesReadsEverySampleAskedFor()
        {
            IHardwareInterface plugin = folder.FindPlugin("ADS72");
            var device = (Ads7SeriesDevice)plugin.RegisterDevice(folder.AttachUnit("ADS7V2 1.5.1440.52 2017-08-01"));
            string image = Path.GetTempFileName();
            try
            {
                device.WriteRegister(0xFF, 0x02);
                device.WriteRegister(0x300, 0x01);
                device.WriteRegister(0xFC, 0x04);
                device.WriteRegister(0xFD, 0x29);
                device.WriteRegister(0xFE, 0x16);
                Assert.True(device.LoadFpgaImage(image));
                IJESD204CoreInterfaceRx rx = ((IJESD204Core)device.ConverterInterface).Rx;
                // one converter on one lane, two 12-bit samples packed in each 3-byte frame
                rx.M = 1; rx.L = 1; rx.F = 3; rx.S = 2; rx.N = 12; rx.Np = 12;

                // The call returns false here yet still fills captured, whose samples are compared
                // below.
                Assert.False(rx.ReadCapture(0, 64, uint.MaxValue, out ushort[][] captured));

                // the unit's capture memory reads as counting 16-bit words; 64 samples fill 96 bytes
                byte[] memory = Enumerable.Range(0, 96).Select(i => (byte)(i / 2 >> 8 * (i % 2))).ToArray();
                var link = new Jesd204Params { M = 1, L = 1, F = 3, S = 2, N = 12, Np = 12 };
                // The capture must match decoding the same 96 bytes with the receive chain; with M
                // = 1 there is one row.
                Assert.Equal(((ushort[][])new SamplesRx(new FramesRx(new LaneConverterRx(link, memory))).FormatData())[0], captured[0]);
            }
            finally
            {
                plugin.UnregisterDevice(device);
                File.Delete(image);
            }
        }
    }
}
