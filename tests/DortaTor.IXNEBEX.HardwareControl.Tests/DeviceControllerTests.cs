using System;
using System.IO;
using System.IO.Compression;
using sdpApi1.Exceptions;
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
        public void ListsNoBoardWhenNoneIsConnected()
        {
            DeviceController.Init();

            Assert.Empty(DeviceController.ListAllDevices());
            Assert.Empty(DeviceController.ListControllerBoards());
            Assert.Empty(DeviceController.ListEvalBoards());
        }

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
        public void CallsThatNeedTheBoardFailWithTheSdpErrorOrTheDriverCode()
        {
            var controller = new DeviceController(NoBoard);

            Assert.Throws<SdpApiErrEx>(() => controller.GetFirmwareInfo(out _, out _));
            Assert.Throws<SdpApiErrEx>(() => controller.ProgramSdram("image.ldr"));
            Assert.Null(controller.GetSerialNumber());
            Assert.Single(controller.ReadDataFromDevice(0xB0, 0, 0, 4));
            Assert.Null(controller.GetBoardInfoOnDefaultConnector().PartNumber);
            Assert.Throws<ArgumentOutOfRangeException>(() => controller.Read(0));
            Assert.Equal("Read error: ERR_DEV_NOT_FOUND", Assert.Throws<Exception>(() => controller.Read(4)).Message);
            Assert.StartsWith("StartXferOut Error: ERR_DEV_NOT_FOUND", Assert.Throws<Exception>(() => controller.BeginWrite(new byte[10], 0, 10)).Message);
            Assert.Throws<Exception>(() => controller.EndWrite());
        }

        [Fact]
        public void AZippedFlashImageIsUnpackedBeforeTheUpdateIsTried()
        {
            var image = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bin.gz");
            using (var gzip = new GZipStream(File.Create(image), CompressionMode.Compress))
            {
                gzip.Write(new byte[] { 1, 2, 3 }, 0, 3);
            }

            try
            {
                var controller = new DeviceController(NoBoard);

                Assert.Throws<SdpApiErrEx>(() => controller.ProgramFlash(image));
            }
            finally
            {
                File.Delete(image);
            }
        }

        [Fact]
        public void TheAppSettingForcesTheBoardId()
        {
            Assert.True(StartUpOverrides.ForceDetect);
            Assert.Equal("AD9208-FMCEVALZ", StartUpOverrides.ForceDetectBoardId);
        }
    }
}
