/*
 * Runs the Linduino plug-in's finder and protocol handlers end to end against a PtyBoard, through
 * a LinduinoHost built for each test and disposed after it. One test checks what the finder
 * reports for the emulated port: the hardware id, the attachment state, the sketch, and the
 * controller and demo board components. The other tests drive the SPI, I2C and GPIO handlers and
 * then read the board's registers, pins or the command text it recorded in Received. Successful
 * runs end with TryThrow; expected failures are read from HasException.
 */
using System;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.LinduinoSupport.Protocol;
using DortaTor.Csa.Transactions;
using Xunit;

namespace DortaTor.Csa.Hardware.LinduinoSupport.Tests
{
    /// <summary>
    /// xUnit calls Dispose after every test, which removes the registry entry, disposes the host
    /// container and ends the pseudo-terminal.
    /// </summary>
    public sealed class LinduinoTests : IDisposable
    {
        /// <summary>
        /// The serial number becomes the end of the driver's registry key and so of the
        /// controller's HardwareId.
        /// </summary>
        private readonly LinduinoHost linduino = new LinduinoHost("LT0001A");

        public void Dispose() => this.linduino.Dispose();

        [Fact]
        public void FinderOpensTheRegisteredPortAndIdentifiesSketchAndDemoBoard()
        {
            // The finder that the plug-in registers with AggregateFinder found the port of the driver's list.
            Assert.Single(this.linduino.Host.Container.Resolve<AggregateFinder>().Finders.OfType<LinduinoControllerFinder>());
            // Fails unless the manager lists exactly one controller.
            var controller = Assert.Single(this.linduino.Manager.ControllerList);
            // Mono's registry keeps key names in lower case.
            Assert.Equal("VID_0403&PID_6001&LT0001A", controller.HardwareId, ignoreCase: true);
            Assert.Equal(ControllerAttachmentState.Attached, controller.AttachmentState);
            // The component names and description come from the board's replies to 'i' and 'I';
            // LTC2668 and DC2025A appear in PtyBoard.DemoBoardIdReply.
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
            var controller = this.linduino.Linduino.Controller;

            var write = (LinduinoSpiWriteReadHandler)controller.ProtocolHandlerManager.GetHandler("SpiWriteRead", null);
            write.BitsPerTransfer = 16;
            // Trace: PtyBoard receives 0x05 first (bit 7 clear, so a write to register 5) and then
            // 0xA5 as data, the reverse of the buffer order.
            write.WriteBytes = new byte[] { 0xA5, 0x05 };
            write.WriteWordCount = 1;
            TransactionManager.ExecuteTransaction(write);
            write.TryThrow();

            var read = (LinduinoSpiWriteReadHandler)controller.ProtocolHandlerManager.GetHandler("SpiWriteRead", null);
            read.BitsPerTransfer = 16;
            // The frame goes out as 0x85 (bit 7 set, so a read of register 5) and then 0x00. MISO
            // returns 00 and then A5, and Result holds them in reverse as A5 00.
            read.WriteBytes = new byte[] { 0x00, 0x85 };
            read.WriteWordCount = 1;
            read.ReadWordCount = 1;
            TransactionManager.ExecuteTransaction(read);
            read.TryThrow();

            Assert.Equal(0xA5, this.linduino.Board.Register(5));
            Assert.Equal(new byte[] { 0xA5, 0x00 }, read.Result);
        }

        [Fact]
        public void TheSpiClockDividerSentFollowsTheSerialClockOfTheTransfer()
        {
            var controller = this.linduino.Linduino.Controller;

            // The Linduino runs at 16 MHz: dividers of 4, 8, 16 and 32 give the four clock rates.
            foreach (var (clockHz, divider) in new[] { (4000000, "Mb"), (2000000, "Mc"), (1000000, "Md"), (500000, "Me") })
            {
                // The responder thread appends to Received under this same lock.
                lock (this.linduino.Board.Received)
                {
                    // Cleared for each rate, so the assertion sees only this transfer's commands.
                    this.linduino.Board.Received.Clear();
                }

                var read = (LinduinoSpiWriteReadHandler)controller.ProtocolHandlerManager.GetHandler("SpiWriteRead", null);
                read.SerialClockHz = clockHz;
                read.BitsPerTransfer = 16;
                read.WriteBytes = new byte[] { 0x00, 0x85 };
                read.WriteWordCount = 1;
                read.ReadWordCount = 1;
                TransactionManager.ExecuteTransaction(read);
                read.TryThrow();

                Assert.Contains(divider + "M0", this.linduino.Board.Received.ToString());
            }
        }

        [Fact]
        public void I2cWriteThenWriteReadAddressTheDeviceAndANackFailsTheTransfer()
        {
            var controller = this.linduino.Linduino.Controller;

            var write = (LinduinoI2cWriteReadHandler)controller.ProtocolHandlerManager.GetHandler("I2cWriteRead", null);
            write.SlaveAddress = PtyBoard.I2cAddress;
            // The board takes the first byte as the register pointer, so 0x3C lands in register
            // 0x10 and 0x7E in register 0x11.
            write.WriteBytes = new byte[] { 0x10, 0x3C, 0x7E };
            write.WriteCount = 3;
            TransactionManager.ExecuteTransaction(write);
            write.TryThrow();

            var read = (LinduinoI2cWriteReadHandler)controller.ProtocolHandlerManager.GetHandler("I2cWriteRead", null);
            read.SlaveAddress = PtyBoard.I2cAddress;
            // Writing 0x10 sets the pointer and the two reads advance it, giving back 3C 7E.
            read.WriteBytes = new byte[] { 0x10 };
            read.WriteCount = 1;
            read.ReadCount = 2;
            TransactionManager.ExecuteTransaction(read);
            read.TryThrow();

            var absent = (LinduinoI2cWriteReadHandler)controller.ProtocolHandlerManager.GetHandler("I2cWriteRead", null);
            // Address 0x49 gets "N" for its address byte and for every data byte after it, so the
            // write never reaches a register.
            absent.SlaveAddress = PtyBoard.I2cAddress + 1;
            absent.WriteBytes = new byte[] { 0x10, 0x00 };
            absent.WriteCount = 2;
            // No TryThrow here, because this failure is expected and is checked through
            // HasException.
            TransactionManager.ExecuteTransaction(absent);

            Assert.Equal(new byte[] { 0x3C, 0x7E }, read.Result);
            Assert.True(absent.HasException);
            // Still 0x3C, which shows the refused write of 0x00 to pointer 0x10 changed nothing.
            Assert.Equal(0x3C, this.linduino.Board.I2cRegister(0x10));
        }

        [Fact]
        public void GpioWriteOfPort0DrivesAllSixShieldPinsHigh()
        {
            var gpio = (LinduinoGpioWriteHandler)this.linduino.Linduino.Controller.ProtocolHandlerManager.GetHandler("GpioWrite", null);
            gpio.Port = 0;
            // Mask 0x3F covers the six shield pins, and Data 0x3F drives all of them high.
            gpio.PortMask = 0x3F;
            // Configured as a script configures it, through the handler's validation.
            gpio.Configure("Data", new System.Numerics.BigInteger(0x3F));
            // The loop below polls every 100 ms, at most 50 times, and stops as soon as all six
            // pins read high.
            TransactionManager.ExecuteTransaction(gpio);
            gpio.TryThrow();

            // GPIO writes are not acknowledged: give the board up to 5 s to take the six pins.
            for (var wait = 0; wait < 50 && !this.linduino.Board.ShieldPins.All(pin => pin); wait++)
            {
                System.Threading.Thread.Sleep(100);
            }

            // Assert.True serves as the check for each pin in the copied array.
            Assert.All(this.linduino.Board.ShieldPins, Assert.True);
        }
    }
}
