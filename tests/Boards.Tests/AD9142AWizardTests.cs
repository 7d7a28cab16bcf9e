/*
 * Opens the setup wizard for the board through its view model in two tests. The first starts from
 * the defaults, then edits the PLL, DAC clock, bus width, DLL and band selection through a helper
 * that pairs each edit with a controller notification. It then checks the derived clocks and which
 * settings are enabled, commits, and reads the results back from the board and chip parameters.
 * The second test sets the board and chip parameters before the view model exists, and checks that
 * the wizard opens with the PLL settings already enabled and the reference clock already derived.
 */
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Events;
using Xunit;

namespace Boards.Tests
{
    public class AD9142AWizardTests
    {
        [Fact]
        public void SetupWizardFollowsThePllAndDllChoicesAndSetsTheBoardAndChip()
        {
            var board = BoardHost.Load("Chip.AD9142A", "Board.AD9142A").Board("AD9142A");
            // Last() is the DAC chip, whose parameters hold FDac and DCIFreq.
            var chip = board.Children.OfType<ChipBase>().Last();
            var wizard = board.Wizards.Single(w => w.Id == "AD9142ASetup");
            var viewModel = new WizardViewModel(board, wizard, new NoMessageBox(), new EventMediator());
            var parameters = viewModel.Steps.SelectMany(s => s.Parameters).ToList();

            // PLL and DLL off: their settings disabled; a DCI of 125 MHz is a low DCI rate.
            Assert.False(viewModel.HasLoadErrors);
            // Counted over all the steps, so any parameter added to the wizard or removed from it
            // changes this number.
            Assert.Equal(17, parameters.Count);
            Assert.False(parameters.GetDeviceParameterViewModel<int>("LOOP_DIVIDER").ParameterIsEnabled);
            Assert.False(parameters.GetDeviceParameterViewModel<BigInteger>("DLL_PHASE_OFFSET").ParameterIsEnabled);
            Assert.True(parameters.GetDeviceParameterViewModel<bool>("LOW_DCI_EN").ParameterValue);

            // The PLL is enabled first, so the later DAC clock edit is derived with the PLL
            // settings open.
            Change(wizard, parameters.Single(p => p.Id == "PLL_ENABLE"), true);
            Change(wizard, parameters.Single(p => p.Id == "FDac"), 1000000000m);
            Change(wizard, parameters.Single(p => p.Id == "DATA_BUS_WIDTH"), 1);
            // DLL_ENABLE is an int parameter, not a bool, so 1 is passed and Change infers T as
            // int.
            Change(wizard, parameters.Single(p => p.Id == "DLL_ENABLE"), 1);
            Change(wizard, parameters.Single(p => p.Id == "AUTO_MANUAL_SEL"), 1);

            // Reference 1 GHz / 2^(1 + 1), VCO 1 GHz * 2^1; DCI 1 GHz / 4 * 2 is no longer low; with the DLL on, delay
            // tap 3 is fixed and the phase offset open; manual band selection with the PLL.
            Assert.Equal(250000000m, parameters.GetDeviceParameterViewModel<decimal>("RefClk").ParameterValue);
            // 1 GHz * 2^1 = 2 GHz with the VCO divider at its default of 1.
            Assert.Equal(2000000000m, parameters.GetDeviceParameterViewModel<decimal>("FVco").ParameterValue);
            // A bus width of 1 doubles the DCI: 1 GHz / 4 * 2 = 500 MHz, which is above the
            // low-rate range.
            Assert.False(parameters.GetDeviceParameterViewModel<bool>("LOW_DCI_EN").ParameterValue);
            Assert.False(parameters.GetDeviceParameterViewModel<int>("DelayTap").ParameterIsEnabled);
            Assert.True(parameters.GetDeviceParameterViewModel<BigInteger>("DLL_PHASE_OFFSET").ParameterIsEnabled);
            Assert.True(parameters.GetDeviceParameterViewModel<byte>("PLL_MANUAL_BAND").ParameterIsEnabled);
            // Writes the deferred values into the board and chip parameters checked below; it
            // returns false if any of them is in error.
            Assert.True(viewModel.CommitDeferredParameters());

            Assert.True(((IDeviceParameter<bool>)board.Parameters["virtual-parameter-pll_enable"]).Data);
            Assert.Equal(1, ((IDeviceParameter<int>)board.Parameters["virtual-parameter-dll_enable"]).Data);
            Assert.Equal(1000000000m, ((IDeviceParameter<decimal>)chip.Parameters["virtual-parameter-FDac"]).Data);
            // The same 500 MHz worked out above, now stored on the chip.
            Assert.Equal(500000000m, ((IDeviceParameter<decimal>)chip.Parameters["virtual-parameter-DCIFreq"]).Data);
            // The manual band goes up to 63.
            Assert.False(((IDeviceParameter<byte>)parameters.Single(p => p.Id == "PLL_MANUAL_BAND").Parameter).TrySetData(64, out _));
        }

        [Fact]
        public void SetupWizardOpenedWithThePllOnOpensThePllSettingsAndGivesTheReferenceClock()
        {
            // The parameters are set before the view model is built, so the wizard loads its
            // initial values from them.
            var board = BoardHost.Load("Chip.AD9142A", "Board.AD9142A").Board("AD9142A");
            ((IDeviceParameter<bool>)board.Parameters["virtual-parameter-pll_enable"]).Data = true;
            ((IDeviceParameter<decimal>)board.Children.OfType<ChipBase>().Last().Parameters["virtual-parameter-FDac"]).Data = 1000000000m;
            var wizard = board.Wizards.Single(w => w.Id == "AD9142ASetup");
            var viewModel = new WizardViewModel(board, wizard, new NoMessageBox(), new EventMediator());
            var parameters = viewModel.Steps.SelectMany(s => s.Parameters).ToList();

            // The PLL settings are open at once, and the reference is 1 GHz / 2^(1 + 1).
            Assert.True(parameters.GetDeviceParameterViewModel<bool>("PLL_ENABLE").ParameterValue);
            // The PLL settings are enabled straight from the loaded value, with no
            // ParameterDataChanged call.
            Assert.True(parameters.GetDeviceParameterViewModel<int>("LOOP_DIVIDER").ParameterIsEnabled);
            Assert.True(parameters.GetDeviceParameterViewModel<decimal>("RefClk").ParameterIsEnabled);
            // 1 GHz / 2^(1 + 1) = 250 MHz with the default loop divider of 1.
            Assert.Equal(250000000m, parameters.GetDeviceParameterViewModel<decimal>("RefClk").ParameterValue);
        }

        /// <summary>
        /// Pairs each value change with ParameterDataChanged, so the controller derives the
        /// dependent parameters again. T is inferred from the argument, so each literal must have
        /// the parameter's type: bool, decimal or int.
        /// </summary>
        private static void Change<T>(DortaTor.Csa.Evaluation.Wizard.Wizard wizard, WizardStepParameterViewModel parameter, T value)
            where T : System.IEquatable<T>, System.IComparable<T>
        {
            parameter.SetParameterValue(value);
            wizard.Controller.ParameterDataChanged(parameter);
        }

        /// <summary>
        /// Answers Ok to every dialog, so the wizard never waits on a window.
        /// </summary>
        private sealed class NoMessageBox : IMessageBoxService
        {
            public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters) => MessageBoxResult.Ok;
        }
    }
}
