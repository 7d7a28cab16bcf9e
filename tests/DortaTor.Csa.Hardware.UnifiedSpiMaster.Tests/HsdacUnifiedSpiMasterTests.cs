/*
 * Checks the high-speed DAC board's unified SPI master against a recording register file whose run
 * register is named by RunAddress. The tests cover how a configuration becomes clock, mode and
 * chip select register values and state events, and how a write-then-read transfer loads the
 * address registers and reads the data registers. They also cover which configurations and
 * transfers are refused, and that a run that never finishes times out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums;
using DortaTor.Csa.Hardware.UnifiedSpiMaster.HsdacSpiMaster;
using Xunit;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Tests
{
    public class HsdacUnifiedSpiMasterTests
    {
        // Registers of the first SPI master block (base 0x500).
        private const int MEnb = 0x508, GpioMode0809 = 0x514, MRate = 0x540, MRun = 0x541, MMode = 0x542;
        private const int MTarget0815 = 0x549, MAsize = 0x550, MDsize = 0x554, ICycles = 0x55C;
        private const int MAddrFirst = 0x560, MDataFirst = 0x564, BramSize = 0x506;

        /// <summary>
        /// Each test starts from this board: RunAddress names the register that starts a transfer,
        /// and the BRAM size register is preset to 12 for the master to read.
        /// </summary>
        private static RegisterFile Board()
        {
            var board = new RegisterFile { RunAddress = MRun };
            board.Registers[BramSize] = 12;
            return board;
        }

        /// <summary>
        /// A one-target, four-wire configuration at 10 MHz with one idle cycle and the given bytes
        /// per transfer; tests change fields on the returned object.
        /// </summary>
        private static UnifiedSpiConfiguration Config(int write, int read)
        {
            return new UnifiedSpiConfiguration
            {
                CsIndex = 0,
                SpiClockRateHz = 10e6,
                MOSIControl = MosiControl.ForceZero,
                WireMode = WireMode.FourWire,
                WriteBytesPerTransfer = write,
                ReadBytesPerTransfer = read,
                IdleCyclesPerTransfer = 1,
            };
        }

        [Fact]
        public void ConfigureWritesClockModeAndChipSelectRegisters()
        {
            var board = Board();
            // The device clock is set so that the rate register can be checked against a known
            // divider.
            var master = new HsdacUnifiedSpiMaster(board) { DeviceSystemClockHz = 100e6 };
            var states = new List<SpiMasterState>();
            // StateChanged events are collected to check the order in which Configure reports its
            // steps.
            master.StateChanged += (s, e) => states.Add(e.Data);

            var config = Config(2, 0);
            config.CsIndex = 9;
            config.ContinuousClockEnable = true;
            config.MOSIControl = MosiControl.Tristate;
            config.Cpol = ClockPolarity.High;
            config.Cpha = ClockPhase.TrailingEdge;
            config.WireMode = WireMode.ThreeWire;
            config.IdleCyclesPerTransfer = 0;
            // Configure writes straight into the fake, whose Registers are read back below.
            master.Configure(config);

            Assert.Equal(1u, board.Registers[MEnb]);
            Assert.Equal(4u, board.Registers[MRate]);          // 100 MHz / (2 * 10 MHz) - 1
            Assert.Equal(0xFEu, board.Registers[MMode]);       // CONT_CLK, MOSI tristate, no auto read, CPOL, CPHA, 3-wire
            Assert.Equal(2u, board.Registers[MAsize]);
            Assert.Equal(1u, board.Registers[ICycles]);        // 0 idle cycles is raised to 1
            Assert.Equal(0x30u, board.Registers[GpioMode0809]); // chip select 9: odd pin of the pair under the master
            Assert.Equal(0x02u, board.Registers[MTarget0815]);  // target 9 selected alone
            Assert.Equal(16384UL, master.MaxBufferByteSize);
            Assert.Equal(
                new[] { SpiMasterState.CachingRegisters, SpiMasterState.ConfigureStarted, SpiMasterState.ConfigureComplete },
                states.ToArray());
        }

        [Fact]
        public void WriteThenReadLoadsTheWriteBytesRunsAndReadsTheDataRegisters()
        {
            var board = Board();
            var master = new HsdacUnifiedSpiMaster(board);
            master.Configure(Config(2, 2));
            board.Registers[MDataFirst] = 0xAB;
            board.Registers[MDataFirst + 1] = 0xCD;
            // Writes made by Configure are cleared so that only the transfer's own writes are
            // compared.
            board.Writes.Clear();

            var read = new byte[2];
            master.WriteThenRead(new byte[] { 0x12, 0x34 }, read, 1);

            // The data size goes out first, each write byte fills its own address register
            // starting at MAddrFirst, and the run register is written last.
            Assert.Equal(
                new[] { Tuple.Create(MDsize, 2u), Tuple.Create(MAddrFirst, 0x12u), Tuple.Create(MAddrFirst + 1, 0x34u), Tuple.Create(MRun, 0x11u) },
                board.Writes);
            // Read bytes come from consecutive data registers starting at MDataFirst, one byte per
            // register.
            Assert.Equal(new byte[] { 0xAB, 0xCD }, read);
        }

        [Fact]
        public void TransfersAreRefusedWhenTheConfigurationCannotCarryThem()
        {
            var master = new HsdacUnifiedSpiMaster(Board());
            var config = Config(2, 0);
            // A chip select list that holds 32 is refused when configuring.
            config.CsIndexes = new[] { 3, 32 };
            Assert.Throws<InvalidOperationException>(() => master.Configure(config));

            master.Configure(Config(2, 0));
            // A three-byte write buffer is rejected under a configuration of two write bytes per
            // transfer.
            Assert.Throws<ArgumentException>(() => master.WriteThenRead(new byte[3], null, 2));
            // The configuration reads zero bytes, so a transfer with a read buffer is refused.
            Assert.Throws<InvalidOperationException>(() => master.WriteThenRead(new byte[2], new byte[2], 1));

            master.Configure(Config(6, 0));
            // Six write bytes per transfer is accepted by Configure but refused by Write.
            Assert.Throws<NotSupportedException>(() => master.Write(new byte[6], 1));
        }

        [Fact]
        public void TransferThatNeverFinishesTimesOut()
        {
            var board = Board();
            // With RunAddress moved from MRun to -1, the transfer started by Write never finishes,
            // and the master's wait ends in TimeoutException.
            board.RunAddress = -1;
            var master = new HsdacUnifiedSpiMaster(board, 0);
            master.Configure(Config(1, 0));

            Assert.Throws<TimeoutException>(() => master.Write(new byte[] { 0x55 }, 1));
        }
    }
}
