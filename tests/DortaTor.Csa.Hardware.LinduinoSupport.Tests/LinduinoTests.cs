using System;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.LinduinoSupport.Protocol;
using DortaTor.Csa.Hardware.Settings;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Transactions;
using Microsoft.Win32;
using Xunit;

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

        public LinduinoTests()
        {
            using (var parameters = Registry.LocalMachine.CreateSubKey(DeviceKey + @"\0000\Device Parameters"))
            {
                parameters.SetValue("PortName", this.board.PortName);
            }

            var handlers = new NamedFactory();
            foreach (var type in new[] { typeof(LinduinoSpiWriteReadHandler), typeof(LinduinoSpiWriteHandler), typeof(LinduinoSpiReadHandler), typeof(LinduinoI2cWriteReadHandler), typeof(LinduinoGpioWriteHandler) })
            {
                handlers.Add("Hardware.LinduinoSupport." + type.Name.Replace("Linduino", string.Empty).Replace("Handler", string.Empty), type);
            }

            var broker = new TransactionBroker(handlers, null, new TransactionPropertyParser());
            new TransactionManager(broker, new NoPolling());
            var settings = new ConfigurationSettingsManager(new NamedFactory(), new ISettingsProvider[] { new SerialPortConfiguration() });
            this.finder = new AcquiringFinder(new LinduinoRepository(), broker, new NoUsbNotifier(), settings);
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
            Assert.Equal(new[] { LinduinoRepository.ControllerId, "LTC2668" }, info.Components.Select(c => c.Info.Name));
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
    }
}
