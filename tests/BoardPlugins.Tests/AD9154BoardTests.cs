/*
 * Tests the AD9154 board plugin on the virtual controller and holds the Acquire and Read helpers
 * that the AD9135 and AD9172 board tests reuse. Acquire loads the board, registers it and binds it
 * to the virtual controller that carries its id; Read fetches one register of a chip by a raw read
 * transaction. The tests run the @Setup and @SERDESStatus sequences, check registers and the
 * active link page, and drive the AD9154Setup wizard through its dual-link and synthesizer rules.
 */
using System.Linq;
using Boards.Tests;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Events;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Extensions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.VirtualSupport;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Validation.ViewModels;
using Xunit;

namespace BoardPlugins.Tests
{
    public class AD9154BoardTests
    {
        private readonly BoardHost host = BoardHost.Load("Chip.AD9154", "Board.AD9154");

        /// <summary>
        /// The board as a session holds it: BoardRepository builds it, on the controller that 167's finder gives for it.
        /// </summary>
        internal static ControllerBoardBase Acquire(BoardHost host, string id)
        {
            // The virtual finder builds controllers from the repository; the manager lists them
            // only after RefreshControllerList runs.
            var factory = host.Container.Resolve<IGenericFactory>();
            var finder = new VirtualFinder(host.Repository, TransactionManager.TransactionBroker, new VirtualizerExtensionPoint(factory));
            var manager = new ControllerManager(new AggregateFinder(factory, new IControllerFinder[] { finder }, host.Repository, TransactionManager.TransactionBroker));
            manager.RefreshControllerList();
            // Loaded with write-read access, then added to an evaluation subsystem before it is
            // acquired.
            var board = (ControllerBoardBase)((BoardLoader)host.Repository.GetComponent(id)).Load(new AccessProvider(AccessLevel.WriteRead));
            new EvalSubsystem(new EventMediator()).AddComponent(board);
            // Single fails unless exactly one controller carries the board's component id.
            board.Acquirer.Acquire(manager.ControllerList.Single(c => c.ControllerComponentInfo.ComponentId == id));
            return board;
        }

        internal static ulong Read(StandardMemoryChip chip, ushort address)
        {
            // Raw read with the chip as context; TryThrow turns a failed read into an exception
            // before Result is cast to ulong.
            var read = TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>();
            read.Context = chip;
            read.Address = address;
            TransactionManager.ExecuteTransaction(read);
            read.TryThrow();
            return (ulong)read.Result;
        }

        [Fact]
        public void SetupDividesTheAD9516ClockForTheFpgaAndStartsTheDac()
        {
            var board = Acquire(this.host, "AD9154");
            var chips = board.Children.OfType<StandardMemoryChip>().ToArray();

            Assert.True(board.Sequences.TryGetSequence("@Setup", out var setup));
            // What the wizard hands the sequence (its scriptable properties): single link, JESD mode 4 (F 1, S 1),
            // interpolation 2, the DAC clock of 1 GHz fed directly.
            dynamic properties = setup;
            properties.JesdMode = (short)4;
            properties.Interp = (byte)2;
            properties.Fdac = 1e9;
            properties.DoClockSetup = true;
            TransactionManager.ExecuteTransaction(setup);
            setup.TryThrow();

            // AD9516 of an FMC board: FPGA PLL clock 32 * 2 (modulus 32, divider word 0), FPGA clock divided by
            // 2 * 2 * 2 = 8 (word 0x33), no PLL reference divider.
            Assert.Equal(new ulong[] { 0x00, 0x00, 0xFF, 0x20, 0x33, 0x80 }, new ushort[] { 0x19C, 0x19B, 0x199, 0x1A1, 0x19E, 0x191 }.Select(a => Read(chips[0], a)));
            // AD9154: its synthesizer setting, and link 0 enabled after the sync.
            Assert.Equal(new ulong[] { 0x01, 0x01 }, new ushort[] { 0x1E1, 0x300 }.Select(a => Read(chips[1], a)));
        }

        // Chip version 0 with both RAS readings 0: the LMFC skew (0 - 3.5) wraps into the quarter period instead of
        // going negative, and the setup ends.
        [Fact]
        public void SetupOfASubclass1LinkOnTheFirstSiliconEnds()
        {
            var board = Acquire(this.host, "AD9154");

            Assert.True(board.Sequences.TryGetSequence("@Setup", out var setup));
            dynamic properties = setup;
            properties.JesdMode = (short)4;
            properties.Interp = (byte)2;
            properties.Fdac = 1e9;
            // Subclass1 is set and DoClockSetup is left at its default; the test only requires the
            // sequence to finish without error.
            properties.Subclass1 = true;
            TransactionManager.ExecuteTransaction(setup);
            setup.TryThrow();
        }

        [Fact]
        public void SerdesStatusReadsTheStatusOfBothLinksAndEndsOnLink1()
        {
            var board = Acquire(this.host, "AD9154");
            var chip = board.Children.OfType<StandardMemoryChip>().Last();

            // Runs the board's sequence by name.
            BoardHost.Run(board, "@SERDESStatus");

            // Page group M1 selects the link; index 1 means link 1 was selected last.
            Assert.Equal(1, chip.MemoryMap.PageGroups.Single(g => g.UniqueId == "M1").ActivePageIndex);
            Assert.Equal(0x04UL, Read(chip, 0x300));
        }

        [Fact]
        public void SetupWizardTakesTheDacParametersAndNarrowsTheModesOfADualLink()
        {
            var board = this.host.Board("AD9154");
            var chip = board.Children.OfType<ChipBase>().Last();
            var wizard = board.Wizards.Single(w => w.Id == "AD9154Setup");
            // NoMessageBox answers Ok to any message box the wizard shows.
            var viewModel = new WizardViewModel(board, wizard, new NoMessageBox(), new EventMediator());
            var parameters = viewModel.Steps.SelectMany(s => s.Parameters).ToList();

            // Every step parameter is the chip's; with the synthesizer off its reference inputs are disabled.
            Assert.False(viewModel.HasLoadErrors);
            // Eight step parameters in all, each checked below to be one of the DAC's.
            Assert.Equal(8, parameters.Count);
            Assert.All(parameters, p => Assert.Contains(p.Parameter, chip.Parameters));
            Assert.False(parameters.GetDeviceParameterViewModel<decimal>("RefClk").ParameterIsEnabled);

            // Dual link: JESD modes below 4 are no longer offered, and mode 2 becomes 4.
            var links = parameters.Single(p => p.Id == "SetupLinks");
            var jesdMode = parameters.GetDeviceParameterViewModel<int>("SetupJESDmode");
            // The mode is set to 2 before the link count changes, so the switch to two links has a
            // mode to correct.
            jesdMode.ParameterValue = 2;
            links.SetParameterValue(2);
            // The dual-link rule applies only once the controller is told of the change.
            wizard.Controller.ParameterDataChanged(links);
            Assert.Equal(4, jesdMode.ParameterValue);
            Assert.Equal(new[] { 4, 5, 6, 7, 9, 10 }, ((EnumerationValidationViewModel<int>)jesdMode.Validator).ValueChoices.Cast<EnumerationElement<int>>().Select(e => e.Value));
            var synth = parameters.Single(p => p.Id == "enable_synth");
            synth.SetParameterValue(true);
            wizard.Controller.ParameterDataChanged(synth);
            Assert.True(parameters.GetDeviceParameterViewModel<decimal>("RefClk").ParameterIsEnabled);
            // The commit succeeds with the corrected mode.
            Assert.True(viewModel.CommitDeferredParameters());

            Assert.Equal(2, ((IDeviceParameter<int>)chip.Parameters["virtual-parameter-SetupLinks"]).Data);
            Assert.Equal(4, ((IDeviceParameter<int>)chip.Parameters["virtual-parameter-SetupJESDmode"]).Data);
            Assert.True(((IDeviceParameter<bool>)chip.Parameters["enable_synth"]).Data);
            // The reference clock is refused below 35 MHz.
            Assert.False(((IDeviceParameter<decimal>)chip.Parameters["virtual-parameter-RefClk"]).TrySetData(20000000m, out _));
        }

        /// <summary>
        /// Message box service that answers at once, so no dialog waits on a user.
        /// </summary>
        private sealed class NoMessageBox : IMessageBoxService
        {
            public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters) => MessageBoxResult.Ok;
        }
    }
}
