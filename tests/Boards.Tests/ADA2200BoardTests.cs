/*
 * Checks the ADA2200 board's boot EEPROM support: the range of its address parameter and the
 * @WriteBoot sequence, which acts only when UpdateWriteBootEeprom asks for it. On the virtual
 * controller a request fails for lack of an I2C interface and stays set. On an SDP-H1 controller
 * board found by the CSA controller finder, the sequence writes the chip's registers and a
 * checksum to the EEPROM and then clears the request.
 */
using System;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Events;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.SdpSupport;
using DortaTor.Csa.App.Installers;
using DortaTor.Csa.ThreadSafe;
using sdpApi1.Peripherals;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Transactions;
using Xunit;

namespace Boards.Tests
{
    public class ADA2200BoardTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own host.
        /// </summary>
        private readonly BoardHost host = BoardHost.Load("Chip.ADA2200", "Board.ADA2200");

        [Fact]
        public void BoardHoldsTheDemodulatorAndRefusesABootEepromAddressOutsideItsRange()
        {
            var board = this.host.Board("ADA2200");

            Assert.Equal("Chip.ADA2200.ADA2200Chip", board.Children.OfType<ChipBase>().Single().GetType().FullName);
            var address = (IDeviceParameter<byte>)board.Parameters["virtual-parameter-BootEepromAddress"];
            Assert.Equal(0x51, address.Data);
            // 0x58 is refused: TrySetData returns false and gives an error result.
            Assert.False(address.TrySetData(0x58, out var result));
            Assert.True(result.IsError);
        }

        [Fact]
        public void WriteBootLeavesTheEepromAloneUnlessAskedAndNeedsAnI2cController()
        {
            var board = this.host.Board("ADA2200");
            // Run throws when a sequence fails, so passing here shows that @WriteBoot succeeds
            // without an I2C interface while no update is requested.
            BoardHost.Run(board, "@WriteBoot");

            var update = (IDeviceParameter<int>)board.Parameters["virtual-parameter-UpdateWriteBootEeprom"];
            update.Data = 1;
            Assert.True(board.Sequences.TryGetSequence("@WriteBoot", out var writeBoot));
            // The sequence is executed directly rather than through Run, so its failure stays in
            // ErrorCause instead of being thrown.
            TransactionManager.ExecuteTransaction(writeBoot);

            // The virtual controller has no I2C interface of the SDP kind; the request stays set.
            Assert.Equal("Could not retrieve an I2C interface!", writeBoot.ErrorCause.Message);
            Assert.Equal(1, update.Data);
        }

        [Fact]
        public void WriteBootWritesTheSettingsWithTheirChecksumToTheBootEepromOverTheSdpI2c()
        {
            // The board on the SDP-H1 that 161's finder reports for the unit of the SDP API stand-in, acquired by its
            // controller board, with the handlers of the program's SDP installer.
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_UNIT", "SDPH1");
            var host = BoardHost.Load(
                c => c.Install(new SdpHardwareInstaller()),
                "Board.CsaControllers",
                "Chip.ADA2200",
                "Board.ADA2200");
            // The finder and the manager are disposed when the test ends.
            using (var finder = new CsaControllerFinder(host.Repository, TransactionManager.TransactionBroker))
            using (var manager = new ControllerManager(new AggregateFinder(host.Container.Resolve<IGenericFactory>(), new IControllerFinder[] { finder }, host.Repository, TransactionManager.TransactionBroker)))
            {
                manager.RefreshControllerList();
                var sdp = (ControllerBoardBase)((BoardLoader)host.Repository.GetComponent("SDPH1")).Load(new AccessProvider(AccessLevel.WriteRead));
                new EvalSubsystem(new EventMediator()).AddComponent(sdp);
                sdp.Acquirer.Acquire(manager.ControllerList.Single());
                // The ADA2200 board is placed on the SDP controller instead of a virtual one.
                var board = host.Board("ADA2200", sdp.Controller);
                var update = (IDeviceParameter<int>)board.Parameters["virtual-parameter-UpdateWriteBootEeprom"];
                update.Data = 2;
                var coefficient = board.Children.OfType<StandardMemoryChip>().Single().MemoryMap.RegisterMaps.Single().Registers.Single(r => r.Address == 0x11);
                // Register 0x11 gets a known value. It is the first register written to the boot
                // EEPROM, so it should appear at EEPROM offset 0.
                coefficient.SetData(BitOperation.None, 0x5A);

                BoardHost.Run(board, "@WriteBoot");

                // The current register values from 0x11 on, the two fixed bytes, the checksum after them; the request is done.
                sdp.Controller.Lock();
                try
                {
                    Assert.True(sdp.Controller.TryGetInterface(out II2c eeprom));
                    eeprom.slaveAddress = 0x51;
                    // Reads 32 bytes from EEPROM address 0 at I2C address 0x51, which covers
                    // offsets 0 through 0x1B.
                    eeprom.readRegAddress8(0, 32, out var boot);
                    Assert.Equal(0x5A, boot[0]);
                    Assert.Equal(new byte[] { 0x23, 0x02 }, boot.Skip(0x14).Take(2));
                    // The checksum at 0x1B is the low byte of the sum of bytes 0 through 0x1A. For
                    // example, a sum of 0x15A gives 0x5A.
                    Assert.Equal((byte)boot.Take(0x1B).Sum(b => b), boot[0x1B]);
                }
                finally
                {
                    sdp.Controller.Unlock();
                }

                // After a successful write, 2 becomes 0, whereas the failed write in the other
                // test left 1 in place.
                Assert.Equal(0, update.Data);
            }
        }
    }
}
