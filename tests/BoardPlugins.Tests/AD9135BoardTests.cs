/*
 * Checks the AD9135 board plugin, loaded with the AD9154 chip and board plugins: its @Setup
 * sequence, run with dual link on a board acquired through the AD9154BoardTests helpers, and its
 * AD9135Setup wizard, whose synthesizer choice enables the Fin input before the values are
 * committed to the chip.
 */
using System.Linq;
using Boards.Tests;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Events;
using DortaTor.Csa.Transactions;
using Xunit;

namespace BoardPlugins.Tests
{
    public class AD9135BoardTests
    {
        private readonly BoardHost host = BoardHost.Load("Chip.AD9154", "Board.AD9154", "Board.AD9135");

        [Fact]
        public void SetupRunsTheFamilySetupForADualLink()
        {
            // Acquire gives a board on the virtual controller; chips[0] is the AD9516 and chips[1]
            // the DAC that the reads below check.
            var board = AD9154BoardTests.Acquire(this.host, "AD9135");
            var chips = board.Children.OfType<StandardMemoryChip>().ToArray();

            Assert.True(board.Sequences.TryGetSequence("@Setup", out var setup));
            // The full type name shows that the board's own sequence, not the AD9154 one, runs
            // under @Setup.
            Assert.Equal("Board.AD9135.Sequences.AD9135BoardSetupSequence", setup.GetType().FullName);
            // dynamic sets the sequence's scriptable properties by name at run time.
            dynamic properties = setup;
            properties.DualLink = true;
            properties.JesdMode = (short)4;
            properties.Interp = (byte)2;
            properties.Fdac = 1e9;
            properties.DoClockSetup = true;
            TransactionManager.ExecuteTransaction(setup);
            setup.TryThrow();

            // AD9516: FPGA clock divided by 8 (word 0x33); AD9154: both links enabled in dual link mode, and the link page
            // that Setup found (link 0) selected again.
            Assert.Equal(0x33UL, AD9154BoardTests.Read(chips[0], 0x19E));
            Assert.Equal(0x0BUL, AD9154BoardTests.Read(chips[1], 0x300));
        }

        [Fact]
        public void SetupWizardTakesTheDacParametersAndEnablesTheReferenceWithTheSynthesizer()
        {
            // The wizard needs no controller, so this board is not acquired.
            var board = this.host.Board("AD9135");
            var chip = board.Children.OfType<ChipBase>().Last();
            var wizard = board.Wizards.Single(w => w.Id == "AD9135Setup");
            var viewModel = new WizardViewModel(board, wizard, null, new EventMediator(), true);
            var parameters = viewModel.Steps.SelectMany(s => s.Parameters).ToList();

            Assert.False(viewModel.HasLoadErrors);
            Assert.All(parameters, p => Assert.Contains(p.Parameter, chip.Parameters));
            Assert.False(parameters.GetDeviceParameterViewModel<decimal>("Fin").ParameterIsEnabled);
            var synth = parameters.Single(p => p.Id == "enable_synth");
            synth.SetParameterValue(true);
            // The controller is told of the change; only then does Fin report enabled.
            wizard.Controller.ParameterDataChanged(synth);
            Assert.True(parameters.GetDeviceParameterViewModel<decimal>("Fin").ParameterIsEnabled);
            parameters.GetDeviceParameterViewModel<byte>("SetupInterpolationMode").ParameterValue = 4;
            Assert.True(viewModel.CommitDeferredParameters());

            // The commit writes the wizard values through to the chip's parameters.
            Assert.True(((IDeviceParameter<bool>)chip.Parameters["enable_synth"]).Data);
            Assert.Equal(4, ((IDeviceParameter<byte>)chip.Parameters["virtual-parameter-SetupInterpolationMode"]).Data);
            // JESD mode 8 is not one of the DAC's modes.
            Assert.False(((IDeviceParameter<int>)chip.Parameters["virtual-parameter-SetupJESDmode"]).TrySetData(8, out _));
        }
    }
}
