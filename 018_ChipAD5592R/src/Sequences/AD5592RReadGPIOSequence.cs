/*
 * Reads the chip's general-purpose input levels in one full-duplex SPI exchange and stores them in
 * the chip's GPInput virtual parameters.
 */
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Transactions;

namespace Chip.AD5592R.Sequences
{
    [ContextName("ReadGPIO")]
    public class AD5592RReadGPIOSequence : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            var chip = this.Context as AD5592RChip;

            var modeReg = chip.ControlRegisters.Registers.First(reg => reg.Address == 0xA);

            // Set up Command Register Write
            var writeData = new byte[4];
            // Puts the mode register's address above its data width and ORs in its current data
            // with bit 10 set; BigInteger.ToByteArray is little-endian, so the two low bytes are
            // copied and the last two bytes stay zero.
            var regWriteCmd = ((BigInteger)(modeReg.Address << modeReg.Width) | modeReg.Data.SetBit(10, 1)).ToByteArray();
            System.Array.Copy(regWriteCmd, 0, writeData, 0, 2);

            // Configure a Spi Transaction to do the usb transaction and read back the data
            var xfer = this.Context.LookupHandler(StandardHandlerId.SpiWriteRead);
            // Two 16-bit words are written and two are read in the same exchange.
            xfer.TryConfigure<ISpiWriteReadHandler>(
                        spi =>
                        {
                            spi.WriteBytes = writeData;
                        },
                        spi => spi.HalfDuplex = false,
                        spi => spi.BitsPerTransfer = 16,
                        spi => spi.WriteWordCount = 2,
                        spi => spi.ReadWordCount = 2);
            TransactionManager.ExecuteTransaction(xfer);

            byte[] response;

            if (!xfer.TryGetResult(out response))
            {
                throw new System.Exception("Could not Read GPIO values");
            }
            
            // Bit i of the third response byte sets GPInput i, so a byte of 0x05 makes inputs 0
            // and 2 true; pins without a matching parameter are skipped.
            for (int i = 0; i < 8; i++)
            {
                IDeviceParameter sourceAdcBuffer;
                if (chip.Parameters.TryGetParameter(string.Format("virtual-parameter-GPInput{0}Value", i), out sourceAdcBuffer))
                {
                    ((IDeviceParameter<bool>)sourceAdcBuffer).Data = ((response[2] >> i) & 1) != 0; 
                }
            }
        }

    }
}
