/*
 * Checks the SPI master against a register-file fake that records each register write in order and
 * returns preset register values. A transaction on a registered chip select must write its
 * settings and control words, then its data, then the start register, and must return the read
 * data. Out-of-range or unregistered chip selects and too little write data are refused.
 */
using System;
using Hardware.UnifiedSpiMaster.HadSpiMaster;
using Hardware.UnifiedSpiMaster.HadSpiMaster.Enum;
using Xunit;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Tests
{
    public class HadSpiMasterTests
    {
        [Fact]
        public void TransactionWritesItsControlWordsThenDataThenStart()
        {
            // RegisterFile keeps register values in Registers and appends each write, in order, to
            // Writes.
            var board = new RegisterFile();
            board.Registers[0x8201] = 0xABCD; // read buffer FIFO
            var master = new SpiMaster { RegisterIo = board };
            // A chip select must be registered with its settings before a transaction may use it.
            master.RegisterPeripheral(2, new SpiPeripheralSettings());
            var transaction = new SpiTransaction(SpiMode.Fifo);
            transaction.WriteTransferControl.ByteCount = 2;
            transaction.ReadTransferControl.ByteCount = 2;
            transaction.SetWriteData(new byte[] { 0x12, 0x34 });

            // The expected writes are compared as one ordered list, so any change in the order of
            // writes fails the test.
            master.PerformTransaction(2, transaction);

            Assert.Equal(
                new[]
                {
                    Tuple.Create(0x220, 0x014Fu), // settings: burst clock, interface enabled, FIFO mode and MSB first both ways
                    Tuple.Create(0x224, 0x0004u), // chip select 2 enabled
                    Tuple.Create(0x225, 0x0000u), // all chip selects active low
                    Tuple.Create(0x222, 1u), Tuple.Create(0x223, 1u), Tuple.Create(0x226, 8u), Tuple.Create(0x22C, 0u),
                    Tuple.Create(0x227, 0u), Tuple.Create(0x228, 2u), Tuple.Create(0x22A, 0u), Tuple.Create(0x22B, 2u),
                    Tuple.Create(0x229, 0x3412u), // write data, last byte of the transfer first
                    Tuple.Create(0x221, 1u),      // start
                },
                board.Writes);
            // The preset value 0xABCD comes back as 0xCD then 0xAB: the register's low byte is the
            // first byte read.
            Assert.Equal(new byte[] { 0xCD, 0xAB }, transaction.GetReadData());
        }

        [Fact]
        public void TransactionNeedsARegisteredChipSelectAndEnoughWriteData()
        {
            var master = new SpiMaster { RegisterIo = new RegisterFile() };
            // Chip select 16 is out of range, while 2 and 3 are accepted in these tests.
            Assert.Throws<ArgumentOutOfRangeException>(() => master.RegisterPeripheral(16, new SpiPeripheralSettings()));
            // Chip select 3 is not registered yet, so a transaction on it is refused.
            Assert.Throws<InvalidOperationException>(() => master.PerformTransaction(3, new SpiTransaction(SpiMode.Buffer)));

            master.RegisterPeripheral(3, new SpiPeripheralSettings());
            var transaction = new SpiTransaction(SpiMode.Buffer);
            transaction.WriteTransferControl.ByteCount = 4;
            transaction.SetWriteData(new byte[2]);
            // Four write bytes are declared but only two are supplied, so the transaction is
            // refused.
            Assert.Throws<InvalidOperationException>(() => master.PerformTransaction(3, transaction));
        }
    }
}
