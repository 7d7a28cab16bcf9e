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
    public class AD6684WizardTests
    {
        // The board's initialization wizard derives each pair's decimation, output rate, converter count and lane rate
        // from its DDC and link settings; a lane rate beyond the chip's JESD204B range is refused and keeps the wizard
        // from applying. Apply writes pair A/B, then pair C/D, to the chip (the pair chosen by its SPI enables).
        [Fact]
        public void InitializationWizardDerivesEachPairsLinkAndWritesThePairsToTheChip()
        {
            var board = BoardHost.Load("Chip.AD6684", "Board.AD6684").Board("AD6684");
            var chip = board.Children.OfType<ChipBase>().Single();
            var wizard = board.Wizards.Single(w => w.Id == "AD6684Initialization");
            var viewModel = new WizardViewModel(board, wizard, new NoMessageBox(), new EventMediator());
            var parameters = viewModel.Steps.SelectMany(s => s.Parameters).ToList();
            Assert.False(viewModel.HasLoadErrors);
            Assert.Equal(7, viewModel.Steps.Count());

            void Set(string id, object value)
            {
                var parameter = parameters.Single(p => p.Id == id);
                Assert.False(parameter.ParameterViewModel.TrySetParameterValue(value).IsError);
                wizard.Controller.ParameterDataChanged(parameter);
            }

            decimal Value(string id) => parameters.GetDeviceParameterViewModel<decimal>(id).ParameterValue;
            int Field(string id) => ((IDeviceParameter<int>)chip.Parameters[id]).Data;

            // 2 GHz clock divided by two. Pair A/B without DDCs sends both inputs on one lane: 2 x 16 x 10/8 x 1 GHz is
            // more than the 15 Gbps the lane rate allows, so it is refused and the wizard does not apply.
            Set("ClockInput", 2000000000m);
            Assert.Equal(1000000000m, Value("Fs"));
            Set("jtx_quick_cfg_L_0", 0);
            Assert.True(parameters.Single(p => p.Id == "virtual-parameter-LaneLineRate_0").ParameterViewModel.HasError);
            Assert.False(viewModel.CommitDeferredParameters());
            Set("jtx_quick_cfg_L_0", 2);
            Assert.Equal(10000000000m, Value("virtual-parameter-LaneLineRate_0"));

            // Pair C/D: one DDC of decimation select 1 without complex-to-real is 2^3 (Fout 125 MHz, band 96.25 MHz)
            // and sends I and Q (two converters); on two lanes of 16 bits that is 2.5 Gbps.
            Set("chip_app_mode_1", 1);
            Set("ddc_0_dec_sel_1", 1);
            Set("ddc_0_c2r_en_1", 0);
            Set("jtx_quick_cfg_L_1", 1);
            Set("jtx_quick_cfg_F_1", 1);
            Set("jtx_np_cfg_1", 15);
            Assert.Equal(125000000m, Value("virtual-parameter-Fout_1"));
            Assert.Equal(96250000m, Value("virtual-parameter-ddc_0_bandwidth_1"));
            Assert.True(parameters.Single(p => p.Id == "ddc_1_dec_sel_1").IsHidden);
            Assert.Equal(2500000000m, Value("virtual-parameter-LaneLineRate_1"));
            Assert.Equal(125000000m, Value("virtual-parameter-RefClock_1"));

            viewModel.SubmitButton.Click();

            // The chip holds the last pair written, C/D, with the lane rate range of 1.5625 to 3.125 Gbps.
            Assert.Equal(1, Field("chip_app_mode"));
            Assert.Equal(3, Field("chip_dec_ratio"));
            Assert.Equal(1, Field("ddc_0_dec_sel"));
            Assert.Equal(1, Field("jtx_quick_cfg_M"));
            Assert.Equal(1, Field("jtx_quick_cfg_L"));
            Assert.Equal(15, Field("jtx_np_cfg"));
            Assert.Equal(5, Field("jtx_low_line_rate"));
            Assert.Equal(1, Field("spi_cd_cmd_en"));
            Assert.Equal(2000000000m, ((IDeviceParameter<decimal>)chip.Parameters["virtual-parameter-ClockInput"]).Data);
        }

        private sealed class NoMessageBox : IMessageBoxService
        {
            public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters) => MessageBoxResult.Ok;
        }
    }
}
