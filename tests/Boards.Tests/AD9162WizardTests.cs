/*
 * Loads the AD9162 board with its two chip plug-ins and opens its AD9162Setup wizard in a view
 * model. The test then drives the wizard as a user would: each change sets one step parameter and
 * then tells the wizard controller, which updates the dependent parameters, their enabled state
 * and their validation. Finally it commits the deferred values and checks that they reached the
 * AD9163 chip's virtual parameters.
 */
using System.Linq;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Events;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Validation.ViewModels;
using Xunit;

namespace Boards.Tests
{
    public class AD9162WizardTests
    {
        [Fact]
        public void SetupWizardKeepsTheLanesOfTheInterpolationAndRefusesAnNcoFrequencyAboveHalfTheDacClock()
        {
            var board = BoardHost.Load("Chip.AD9163", "Chip.ADF4355", "Board.AD9162").Board("AD9162");
            var chip = board.Children.OfType<ChipBase>().Single(c => c.Info.ComponentId == "AD9163");
            var wizard = board.Wizards.Single(w => w.Id == "AD9162Setup");
            var viewModel = new WizardViewModel(board, wizard, new NoMessageBox(), new EventMediator());
            // Every parameter of every step goes into one list, so lookups by id need not know
            // which step holds the parameter.
            var parameters = viewModel.Steps.SelectMany(s => s.Parameters).ToList();

            // The chip's clocks, link and NCO, the board's SYSREF divider and clock tuning; the NCO settings wait for
            // the NCO, and the AD9163 interpolations are those the board offers.
            Assert.False(viewModel.HasLoadErrors);
            // 29 counts the parameters of all steps together, so adding or removing a wizard
            // parameter changes this number.
            Assert.Equal(29, parameters.Count);
            // FreqShift starts disabled because the NCO is off; it becomes enabled once NcoEn is
            // turned on below.
            Assert.False(parameters.GetDeviceParameterViewModel<decimal>("FreqShift").ParameterIsEnabled);
            var interp = parameters.GetDeviceParameterViewModel<int>("Interp");
            Assert.Equal(new[] { 6, 8, 12, 16, 24 }, ((EnumerationValidationViewModel<int>)interp.Validator).ValueChoices.Cast<EnumerationElement<int>>().Select(e => e.Value));

            // One lane is too few for interpolation 6: the first it allows (3) is taken, with its link parameters.
            Change(wizard, parameters.Single(p => p.Id == "Lanes"), (byte)1);
            // The value set is not kept. The 1 is replaced by 3, the lowest lane count that
            // interpolation 6 accepts, and the JESD parameters follow that new lane count.
            Assert.Equal(3, parameters.GetDeviceParameterViewModel<byte>("Lanes").ParameterValue);
            Assert.Equal(new byte[] { 3, 2, 4, 3 }, new[] { "JESDParLane", "JESDParM", "JESDParF", "JESDParS" }.Select(id => parameters.GetDeviceParameterViewModel<byte>(id).ParameterValue));

            // A 5 GHz DAC clock: lane rate 5e9 / 6 / 3 * 40, SYSREF 5e9 / 4.
            Change(wizard, parameters.Single(p => p.Id == "FDAC"), 5000000000m);
            // 320 / 8 is the 40 bits a lane of the comment above. 5e9 / 6 / 3 is about 277.78e6,
            // and times 40 that gives about 11.11e9.
            Assert.Equal(5000000000m / 6 / 3 * 320 / 8, parameters.GetDeviceParameterViewModel<decimal>("LaneLineRate").ParameterValue);
            Assert.Equal(1250000000m, parameters.GetDeviceParameterViewModel<decimal>("SysrefClk").ParameterValue);

            // NCO on at 3 GHz: above half the DAC clock it is refused, within the DAC clock with the DDR filter it is not.
            Change(wizard, parameters.Single(p => p.Id == "NcoEn"), true);
            Assert.True(parameters.GetDeviceParameterViewModel<decimal>("FreqShift").ParameterIsEnabled);
            var shift = parameters.Single(p => p.Id == "FreqShift");
            Change(wizard, shift, 3000000000m);
            // 3e9 is above 2.5e9, which is half of the 5e9 DAC clock, so the FreqShift validator
            // reports ValueOutOfRange.
            Assert.Contains(shift.ParameterViewModel.Validation.ValidationMessages, m => m.MessageCode == ValidationMessageCode.ValueOutOfRange);
            Change(wizard, parameters.Single(p => p.Id == "DdrFilterEn"), true);
            Assert.DoesNotContain(shift.ParameterViewModel.Validation.ValidationMessages, m => m.MessageCode == ValidationMessageCode.ValueOutOfRange);
            // The wizard's values reach the chip only through this commit; the assertions below
            // read the chip's own parameters.
            Assert.True(viewModel.CommitDeferredParameters());

            Assert.Equal(5000000000m, ((IDeviceParameter<decimal>)chip.Parameters["virtual-parameter-FDAC"]).Data);
            // The chip holds the adjusted lane count 3, not the 1 that was entered.
            Assert.Equal(3, ((IDeviceParameter<byte>)chip.Parameters["virtual-parameter-Lanes"]).Data);
            Assert.Equal(3000000000m, ((IDeviceParameter<decimal>)chip.Parameters["virtual-parameter-FreqShift"]).Data);
        }

        /// <summary>
        /// Sets the value as a view would and then calls ParameterDataChanged. That second call
        /// lets the controller update dependent values, visibility and validation, which the
        /// assertions after each Change check.
        /// </summary>
        private static void Change<T>(DortaTor.Csa.Evaluation.Wizard.Wizard wizard, WizardStepParameterViewModel parameter, T value)
            where T : System.IEquatable<T>, System.IComparable<T>
        {
            parameter.SetParameterValue(value);
            wizard.Controller.ParameterDataChanged(parameter);
        }

        private sealed class NoMessageBox : IMessageBoxService
        {
            /// <summary>
            /// Answers Ok to any message box, so the view model never waits on a dialog.
            /// </summary>
            public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters) => MessageBoxResult.Ok;
        }
    }
}
