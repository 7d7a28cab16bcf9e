using System;
using System.Linq;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;
using Xunit;

namespace Boards.Tests
{
    public class UsbiControllerTests
    {
        // The finder that the USBi plug-in's manifest registers (in the aggregate finder, registered before the plug-ins
        // load) finds the device that the CyUSB stand-in lists for the setting CYUSB_STANDIN_DEVICE on the USBi's USB ids;
        // AddAttachedHardware, as the attached-hardware view runs it, makes the subsystem of its UsbiGeneric controller
        // board, which acquires the controller. A register (16-bit address, 8-bit data) written through the controller's
        // SPI handler reads back through it. A register of I2C slave 0x48, written as register then value through the
        // board's I2C handler, reads back through a write and a read with a repeated start; the handler refuses the
        // reserved slave address 0x51.
        [Fact]
        public void FoundUsbiBecomesItsControllerBoardWhoseSpiAndI2CHandlersReadBackAWrittenRegister()
        {
            Environment.SetEnvironmentVariable("CYUSB_STANDIN_DEVICE", "0456 7031");
            try
            {
                var host = BoardHost.Load(SessionHost.RegisterHardware, "Hardware.UsbiSupport");
                using (host.Container)
                {
                    var carrier = SessionHost.AddFoundController(host.Container).Components.OfType<ControllerBoardBase>().Single();
                    Assert.Equal("UsbiGeneric", carrier.Info.ComponentId);
                    Assert.True(carrier.TryLookupHandler(StandardHandlerId.SpiWriteRead, out var spi));
                    spi.TryConfigure<ISpiWriteReadHandler>(s => s.HalfDuplex = true, s => s.BitsPerWriteWord = 24, s => s.WriteBytes = new byte[] { 0x5A, 0x12, 0x00 });
                    TransactionManager.ExecuteTransaction(spi);
                    spi.TryThrow();
                    spi.TryConfigure<ISpiWriteReadHandler>(s => s.BitsPerWriteWord = 16, s => s.BitsPerReadWord = 8, s => s.WriteBytes = new byte[] { 0x12, 0x80 },
                        s => s.WriteWordCount = 1, s => s.ReadWordCount = 1);
                    TransactionManager.ExecuteTransaction(spi);
                    spi.TryThrow();

                    Assert.True(spi.TryGetResult(out byte[] read));
                    Assert.Equal(new byte[] { 0x5A }, read);

                    Assert.True(carrier.TryLookupHandler(StandardHandlerId.I2CWriteRead, out var i2c));
                    i2c.TryConfigure<II2CWriteReadHandler>(s => s.SlaveAddress = 0x48, s => s.WriteBytes = new byte[] { 0x10, 0xA5 }, s => s.WriteCount = 2);
                    TransactionManager.ExecuteTransaction(i2c);
                    i2c.TryThrow();
                    i2c.TryConfigure<II2CWriteReadHandler>(s => s.RepeatStart = true, s => s.WriteBytes = new byte[] { 0x10 }, s => s.WriteCount = 1, s => s.ReadCount = 1);
                    TransactionManager.ExecuteTransaction(i2c);
                    i2c.TryThrow();

                    Assert.True(i2c.TryGetResult(out byte[] i2cRead));
                    Assert.Equal(new byte[] { 0xA5 }, i2cRead);
                    var refused = Assert.Throws<ValidationException>(() => i2c.TryConfigure<II2CWriteReadHandler>(s => s.SlaveAddress = 0x51));
                    Assert.Contains("0x51 is protected", refused.Message);
                    Assert.Equal(0x48, ((II2CWriteReadHandler)i2c).SlaveAddress);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("CYUSB_STANDIN_DEVICE", null);
            }
        }
    }
}
