/*
 * Opens the setup wizard's view model over the board and drives it like a user. The test turns the
 * PLL on and sets the DAC clock, and after each edit it tells the wizard controller so that
 * dependent parameters are derived again and enabled again. It then commits and checks the values
 * the commit wrote into the board's and the chip's own parameters. Last, it checks a range limit
 * on the parameter model directly.
 */
using System.Linq;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Events;
using Xunit;

namespace Boards.Tests
{
    public class AD9122WizardTests
    {
        [Fact]
        public void SetupWizardEnablesThePllSettingsAndDerivesTheClocksItSetsOnTheBoardAndChip()
        {
            var board = BoardHost.Load("Chip.AD9122", "Board.AD9122").Board("AD9122");
            // Last() picks the chip whose parameters hold FDac, RefClk and DataRate.
            var chip = board.Children.OfType<ChipBase>().Last();
            var wizard = board.Wizards.Single(w => w.Id == "AD9122Setup");
            var viewModel = new WizardViewModel(board, wizard, new NoMessageBox(), new EventMediator());
            var parameters = viewModel.Steps.SelectMany(s => s.Parameters).ToList();

            // The board's PLL settings and the chip's clocks; with the PLL off its dividers and reference are disabled.
            Assert.False(viewModel.HasLoadErrors);
            // The count spans every step, so adding a parameter to the wizard or removing one
            // changes it.
            Assert.Equal(14, parameters.Count);
            Assert.False(parameters.GetDeviceParameterViewModel<int>("N1").ParameterIsEnabled);
            Assert.False(parameters.GetDeviceParameterViewModel<decimal>("RefClk").ParameterIsEnabled);

            // PLL on, then a 1 GHz DAC clock: reference FDac / 2^(N1 + 1), VCO FDac * 2^N0, data rate FDac / 4 (the
            // chip's default interpolation), the AD9516 input the largest of reference, DCI and DAC clock.
            var pll = parameters.Single(p => p.Id == "PLL_enable");
            // SetParameterValue only changes the view model; the ParameterDataChanged call after
            // it lets the controller react.
            pll.SetParameterValue(true);
            wizard.Controller.ParameterDataChanged(pll);
            var fdac = parameters.Single(p => p.Id == "FDac");
            fdac.SetParameterValue(1000000000m);
            wizard.Controller.ParameterDataChanged(fdac);
            Assert.True(parameters.GetDeviceParameterViewModel<decimal>("RefClk").ParameterIsEnabled);
            // With the default N0 of 1: 1 GHz * 2^1 = 2 GHz.
            Assert.Equal(2000000000m, parameters.GetDeviceParameterViewModel<decimal>("FVco").ParameterValue);
            // The largest of 500 MHz (reference), 250 MHz (DCI) and 1 GHz (DAC clock) is 1 GHz.
            Assert.Equal(1000000000m, parameters.GetDeviceParameterViewModel<decimal>("FAD9516In").ParameterValue);
            // True means every value passed validation, and the commit wrote them to the
            // parameters read below.
            Assert.True(viewModel.CommitDeferredParameters());

            Assert.True(((IDeviceParameter<bool>)board.Parameters["virtual-parameter-pll_enable"]).Data);
            Assert.Equal(1000000000m, ((IDeviceParameter<decimal>)chip.Parameters["virtual-parameter-FDac"]).Data);
            // 1 GHz / 2^(0 + 1) = 500 MHz, so N1 is at 0 here.
            Assert.Equal(500000000m, ((IDeviceParameter<decimal>)chip.Parameters["virtual-parameter-RefClk"]).Data);
            Assert.Equal(250000000m, ((IDeviceParameter<decimal>)chip.Parameters["virtual-parameter-DataRate"]).Data);
            // The loop divider goes up to 3.
            Assert.False(((IDeviceParameter<int>)parameters.Single(p => p.Id == "N1").Parameter).TrySetData(4, out _));
        }

        /// <summary>
        /// Answers Ok to every dialog, so no message box can block the test.
        /// </summary>
        private sealed class NoMessageBox : IMessageBoxService
        {
            public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters) => MessageBoxResult.Ok;
        }
    }
}
