using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.LinduinoSupport.Protocol;
using DortaTor.Csa.Hardware.Settings;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Transactions;
using Boards.Tests;
using Microsoft.Win32;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Hardware.LinduinoSupport.Tests
{
    public sealed class LinduinoTests : IDisposable
    {
        /// <summary>
        /// The FTDI driver's registry entry for the Linduino's USB serial adapter.
        /// </summary>
        private const string DeviceKey = @"SYSTEM\CurrentControlSet\Enum\FTDIBUS\VID_0403+PID_6001+LT0001A";

        private readonly PtyBoard board = new PtyBoard();
        private readonly AcquiringFinder finder;
        private readonly SerialPortConfiguration serialSettings = new SerialPortConfiguration();

        public LinduinoTests()
        {
            using (var parameters = Registry.LocalMachine.CreateSubKey(DeviceKey + @"\0000\Device Parameters"))
            {
                parameters.SetValue("PortName", this.board.PortName);
            }

            var settings = new ConfigurationSettingsManager(new NamedFactory(), new ISettingsProvider[] { this.serialSettings });
            var handlers = new NamedFactory().Add("Hardware.LinduinoSupport.FirmwareLoad", () => new LinduinoFirmwareLoadHandler(new NoMessageBox(), settings));
            foreach (var type in new[] { typeof(LinduinoSpiWriteReadHandler), typeof(LinduinoSpiWriteHandler), typeof(LinduinoSpiReadHandler), typeof(LinduinoI2cWriteReadHandler), typeof(LinduinoGpioWriteHandler) })
            {
                handlers.Add("Hardware.LinduinoSupport." + type.Name.Replace("Linduino", string.Empty).Replace("Handler", string.Empty), type);
            }

            // The Linduino controller board comes from its plug-in (Board.Linduino), through BoardRepository.
            var boards = BoardHost.Load("Board.Linduino").Repository;
            var broker = new TransactionBroker(handlers, null, new TransactionPropertyParser());
            new TransactionManager(broker, new NoPolling());
            this.finder = new AcquiringFinder(boards, broker, new NoUsbNotifier(), settings);
        }

        public void Dispose()
        {
            this.finder.Dispose();
            Registry.LocalMachine.DeleteSubKeyTree(DeviceKey, false);
            this.board.Dispose();
        }

        [Fact]
        public void FinderOpensTheRegisteredPortAndIdentifiesSketchAndDemoBoard()
        {
            this.finder.Refresh();

            var controller = Assert.Single(this.finder.ControllerList);
            // Mono's registry keeps key names in lower case.
            Assert.Equal("VID_0403&PID_6001&LT0001A", controller.HardwareId, ignoreCase: true);
            Assert.Equal(ControllerAttachmentState.Attached, controller.AttachmentState);
            var info = Assert.IsType<LinduinoEvalSystemInfo>(controller.SystemInfo);
            Assert.Equal(ActiveSketch.DC590BEnhanced, info.CurrentSketch);
            Assert.Equal(new[] { "Linduino", "LTC2668" }, info.Components.Select(c => c.Info.Name));
            Assert.Equal("LinduinoBoard", info.Components.First().Info.ComponentId);
            Assert.Equal("DC2025A", info.Components.Last().Info.Description);
            var connection = Assert.Single(info.Connections);
            Assert.Equal("connector.quikeval", connection.Source.Info.ConnectorTypeId);
        }

        [Fact]
        public void SpiRegisterWriteReachesTheBoardAndReadsBack()
        {
            this.finder.Refresh();
            var controller = this.finder.Acquire(Assert.Single(this.finder.ControllerList).HardwareId);

            var write = (LinduinoSpiWriteReadHandler)controller.ProtocolHandlerManager.GetHandler("SpiWriteRead", null);
            write.BitsPerTransfer = 16;
            write.WriteBytes = new byte[] { 0xA5, 0x05 };
            write.WriteWordCount = 1;
            TransactionManager.ExecuteTransaction(write);
            write.TryThrow();

            var read = (LinduinoSpiWriteReadHandler)controller.ProtocolHandlerManager.GetHandler("SpiWriteRead", null);
            read.BitsPerTransfer = 16;
            read.WriteBytes = new byte[] { 0x00, 0x85 };
            read.WriteWordCount = 1;
            read.ReadWordCount = 1;
            TransactionManager.ExecuteTransaction(read);
            read.TryThrow();

            Assert.Equal(0xA5, this.board.Register(5));
            Assert.Equal(new byte[] { 0xA5, 0x00 }, read.Result);
        }

        [Fact]
        public void I2cWriteThenWriteReadAddressTheDeviceAndANackFailsTheTransfer()
        {
            this.finder.Refresh();
            var controller = this.finder.Acquire(Assert.Single(this.finder.ControllerList).HardwareId);

            var write = (LinduinoI2cWriteReadHandler)controller.ProtocolHandlerManager.GetHandler("I2cWriteRead", null);
            write.SlaveAddress = PtyBoard.I2cAddress;
            write.WriteBytes = new byte[] { 0x10, 0x3C, 0x7E };
            write.WriteCount = 3;
            TransactionManager.ExecuteTransaction(write);
            write.TryThrow();

            var read = (LinduinoI2cWriteReadHandler)controller.ProtocolHandlerManager.GetHandler("I2cWriteRead", null);
            read.SlaveAddress = PtyBoard.I2cAddress;
            read.WriteBytes = new byte[] { 0x10 };
            read.WriteCount = 1;
            read.ReadCount = 2;
            TransactionManager.ExecuteTransaction(read);
            read.TryThrow();

            var absent = (LinduinoI2cWriteReadHandler)controller.ProtocolHandlerManager.GetHandler("I2cWriteRead", null);
            absent.SlaveAddress = PtyBoard.I2cAddress + 1;
            absent.WriteBytes = new byte[] { 0x10, 0x00 };
            absent.WriteCount = 2;
            TransactionManager.ExecuteTransaction(absent);

            Assert.Equal(new byte[] { 0x3C, 0x7E }, read.Result);
            Assert.True(absent.HasException);
            Assert.Equal(0x3C, this.board.I2cRegister(0x10));
        }

        [Fact]
        public void FirmwareLoadProgramsTheBoardWithAvrdudeAndFindsTheSketchAgain()
        {
            // avrdude as the Arduino IDE installs it: the handler has it read its configuration
            // from "..\etc\avrdude.conf" beside it, which avrdude takes as one file name here (and
            // Mono's file calls would not, so ln makes it).
            var tools = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tools);
            Process.Start("ln", $"-s /usr/bin/avrdude \"{tools}/avrdude\"").WaitForExit();
            Process.Start("ln", $"-s /etc/avrdude.conf \"{tools}/..\\etc\\avrdude.conf\"").WaitForExit();
            File.WriteAllText(Path.Combine(tools, "sketch.hex"), ":100000000C945C000C946E000C946E000C946E00CA\n:00000001FF\n");
            this.serialSettings.AvrDudePath = Path.Combine(tools, "avrdude");
            try
            {
                this.finder.Refresh();
                var controller = this.finder.Acquire(Assert.Single(this.finder.ControllerList).HardwareId);

                var load = (LinduinoFirmwareLoadHandler)controller.ProtocolHandlerManager.GetHandler("FirmwareLoad", null);
                load.FirmwarePath = Path.Combine(tools, "sketch.hex");
                TransactionManager.ExecuteTransaction(load);
                load.TryThrow();

                Assert.Equal(new byte[] { 0x0C, 0x94, 0x5C, 0x00, 0x0C, 0x94, 0x6E, 0x00, 0x0C, 0x94, 0x6E, 0x00, 0x0C, 0x94, 0x6E, 0x00 }, this.board.Flash(16));
                Assert.True(((ITransactionResult<bool>)load).Result);
                Assert.Equal(ControllerAttachmentState.Attached, controller.AttachmentState);
            }
            finally
            {
                Directory.Delete(tools, true);
            }
        }
    }
}
