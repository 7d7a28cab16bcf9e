using System;
using System.IO;
using Xunit;

namespace DortaTor.IXNEBEX.HardwareControl.Tests
{
    /// <summary>
    /// No controller board is plugged in here: discovery finds none, and a controller opened on a
    /// path that no board answers takes its error paths.
    /// </summary>
    public class DeviceControllerTests
    {
        private const string NoBoard = @"\\?\usb#vid_0456&pid_b62d#000000000000#{63877f09-a790-11d4-a5f9-00902778e44f}";

        [Fact]
        public void AControllerWithoutAnFpgaRefusesTheFpgaCallsAndTheBoardOnlyCalls()
        {
            var controller = new DeviceController(NoBoard);

            Assert.Equal(NoBoard, controller.DevicePath);
            Assert.False(controller.IsFpgaConfigLoaded());
            Assert.False(controller.TurnOnFmcSupplies());
            Assert.Equal(0f, controller.GetFMCVoltage());
            controller.SetFpgaRegisterDataWidth(16);
            Assert.Throws<InvalidOperationException>(() => controller.ProgramFpga("image.bit"));
            Assert.Throws<InvalidOperationException>(() => controller.FpgaRead<uint>(4, out _));
            Assert.Throws<InvalidOperationException>(() => controller.FpgaControl(new uint[] { 1 }, 1, out _));
            Assert.Throws<InvalidOperationException>(() => controller.GetCarrierVoltages());
            Assert.Throws<NotSupportedException>(() => controller.I2cWriteRead(I2cBus.PMU, 0x50, 1, false));
        }

        [Fact]
        public void AZippedFlashImageIsUnpackedBeforeTheUpdateIsTried()
        {
            // A ".gz" image that is no gzip stream: the unpacking fails before the board is asked (Mono's gzip stream
            // reports the corrupt data as an IOException).
            var image = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bin.gz");
            File.WriteAllBytes(image, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 });

            try
            {
                var controller = new DeviceController(NoBoard);

                Assert.Equal("Corrupted data ReadInternal", Assert.Throws<IOException>(() => controller.ProgramFlash(image)).Message);
            }
            finally
            {
                File.Delete(image);
            }
        }
    }
}
