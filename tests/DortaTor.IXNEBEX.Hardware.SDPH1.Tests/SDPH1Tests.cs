using System;
using System.Threading;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using Xunit;

namespace DortaTor.IXNEBEX.Hardware.SDPH1.Tests
{
    /// <summary>
    /// The SDP-H1 plug-in as the downloader joins it: found in the plug-in folder, asked whether it
    /// supports the path of the unit that the SDP API lists, then registered.
    /// </summary>
    public class SDPH1Tests : IDisposable
    {
        private readonly PluginFolder folder = new PluginFolder();

        public void Dispose()
        {
            folder.Dispose();
        }

        [Fact]
        public void TheUnitOnUsbIsReportedRegisteredAndGetsItsPanel()
        {
            IHardwareInterface plugin = folder.FindPlugin("SDPH1");
            Assert.Empty(plugin.AttachedDevices);

            string path = folder.AttachUnit("SDPH1 1.5.0.0 2016-03-01");
            // This attached device is a separate object from the one RegisterDevice returns, and
            // it is disposed on its own in the finally block.
            IControllerDevice attached = Assert.Single(plugin.AttachedDevices);
            Assert.True(plugin.IsSupportedDevice(path));

            IControllerDevice device = plugin.RegisterDevice(path);
            try
            {
                Assert.Equal("SDPH1", device.FriendlyName);
                Assert.Equal(new Version(1, 5, 0, 0), device.Firmware.Version);
                Assert.False(device.ResetPending);
                using (var panel = device.UnitControl())
                    Assert.IsType<IndividualUnitPlugin>(panel);
            }
            finally
            {
                plugin.UnregisterDevice(device);
                attached.Dispose();
            }
        }

        [Fact]
        public void AVectorIsPackedIntoTheUnitsPatternMemoryAndPlayed()
        {
            IHardwareInterface plugin = folder.FindPlugin("SDPH1");
            string path = folder.AttachUnit("SDPH1 1.5.0.0 2016-03-01");
            var device = (SDPH1Device)plugin.RegisterDevice(path);
            try
            {
                // The cast to Lvds gives access to the port width, the download events and
                // playback control.
                var lvds = (Lvds)device.ConverterInterface;
                lvds.LVDSPortWidth = Interfaces.Enumerations.LVDSPortWidth.Bit16;
                var done = new ManualResetEventSlim();
                Exception error = null;
                // Both handlers are hooked before the download starts and both set the same event,
                // so the wait ends on success or on failure.
                lvds.DownloadDataVectorAsyncCompleted += () => done.Set();
                lvds.DownloadDataVectorError += ex => { error = ex; done.Set(); };

                lvds.DownloadDataVectorAsync(new[,] { { 1, 0x1234, -2 }, { 0x7F00, 5, 0x0101 } });
                // A download that raises neither event fails the test after 10 seconds instead of
                // hanging it.
                Assert.True(done.Wait(10000));
                Assert.Null(error);

                // A second DeviceController opened on the same path reads back 12 bytes of pattern
                // memory.
                new DeviceController(path).FpgaRead(12, out byte[] memory);
                // With a 16-bit port, each column interleaves its two rows as little-endian words:
                // [0,0]=1 gives 01 00, [1,0]=0x7F00 gives 00 7F, [0,1]=0x1234 gives 34 12, [1,1]=5
                // gives 05 00, [0,2]=-2 gives FE FF as two's complement, and [1,2]=0x0101 gives 01
                // 01.
                Assert.Equal(new byte[] { 0x01, 0x00, 0x00, 0x7F, 0x34, 0x12, 0x05, 0x00, 0xFE, 0xFF, 0x01, 0x01 }, memory);
                // the play length (RDMA_BC0: 2 x 6 samples) and the 16-bit port width went to the FPGA
                Assert.Equal(12u, device.ReadRegister(0x34B));
                Assert.Equal(4u, device.ReadRegister(0x388));

                // CSR_3's ENB_TX bit starts and stops the playback
                lvds.StartPlayback();
                // Only bit 0 is compared, so the other bits of the register may hold any value.
                Assert.Equal(1u, device.ReadRegister(0x3C0) & 1);
                lvds.StopPlayback();
                Assert.Equal(0u, device.ReadRegister(0x3C0) & 1);
            }
            finally
            {
                plugin.UnregisterDevice(device);
            }
        }

        [Fact]
        public void AVectorOfAnElementTypeThatIsNotPackedIsReportedAsAnErrorNotAsDownloaded()
        {
            IHardwareInterface plugin = folder.FindPlugin("SDPH1");
            var device = (SDPH1Device)plugin.RegisterDevice(folder.AttachUnit("SDPH1 1.5.0.0 2016-03-01"));
            try
            {
                var lvds = (Lvds)device.ConverterInterface;
                var done = new ManualResetEventSlim();
                bool completed = false;
                Exception error = null;
                lvds.DownloadDataVectorAsyncCompleted += () => { completed = true; done.Set(); };
                lvds.DownloadDataVectorError += ex => { error = ex; done.Set(); };

                // Float elements are outside the packed types, so the error event is expected
                // instead of completion.
                lvds.DownloadDataVectorAsync(new[,] { { 1f, 2f }, { 3f, 4f } });
                Assert.True(done.Wait(10000));
                // The flag is read right after the first event, so a completion raised later would
                // go unseen.
                Assert.False(completed);
                Assert.IsType<NotSupportedException>(error);
            }
            finally
            {
                plugin.UnregisterDevice(device);
            }
        }

        [Fact]
        public void ASixteenBitRegisterIsWrittenAndReadWhole()
        {
            IHardwareInterface plugin = folder.FindPlugin("SDPH1");
            var device = (SDPH1Device)plugin.RegisterDevice(folder.AttachUnit("SDPH1 1.5.0.0 2016-03-01"));
            try
            {
                // the AD9148 and AD9744 boards switch the unit to 16-bit registers
                device.RegisterDataWidth = 16;
                // 0x1234 needs more than 8 bits, so reading it back unchanged shows that both
                // bytes were written and read.
                device.WriteRegister(0x100, 0x1234);
                Assert.Equal(0x1234u, device.ReadRegister(0x100));
            }
            finally
            {
                plugin.UnregisterDevice(device);
            }
        }
    }
}
