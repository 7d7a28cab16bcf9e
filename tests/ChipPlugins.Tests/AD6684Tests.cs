/*
 * Loads the AD6684 through ChipHost and checks how its virtual parameters map onto register
 * fields. The pair selection maps onto two command enables, and the NCO frequency onto a 48-bit
 * phase increment of Fs. The tests also cover the sample rate limit, ApplySettings with the clock
 * divider and pair selection, and the AnalogInputs wizard, whose values land on the pages of a
 * paged parameter.
 */
using System.Linq;
using System.Numerics;
using Chips.Tests;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Events;
using DortaTor.Csa.Validation;
using Xunit;

namespace ChipPlugins.Tests
{
    public class AD6684Tests
    {
        private readonly ChipHost host = ChipHost.Load("Chip.AD6684", "AD6684");

        [Fact]
        public void PairSelectionReachesItsEnableFieldsAndReadsBack()
        {
            var pair = this.host.Parameter<int>("virtual-parameter-PairSelect");

            pair.Data = 1;
            Assert.Equal(0, this.host.Parameter<int>("spi_ab_cmd_en").Data);
            Assert.Equal(1, this.host.Parameter<int>("spi_cd_cmd_en").Data);
            // Written out, pair 1 reads back as 2, while pair 0 reads back as 1 in the
            // ApplySettings test, so each pair has its own bit in the register.
            this.host.Write("reg_pair_select");
            Assert.Equal(new BigInteger(2), this.host.Read("reg_pair_select"));

            // Both pairs on at once is no selection.
            this.host.Parameter<int>("spi_ab_cmd_en").Data = 1;
            // The virtual parameter follows the enable fields: with both set it reads 2.
            Assert.Equal(2, pair.Data);
        }

        [Fact]
        public void NcoFrequencyIsTheFortyEightBitPhaseIncrementOfFs()
        {
            // Fs follows the clock input and its divider buffer: 1 GHz / 2.
            Assert.Equal(500000000M, this.host.Parameter<decimal>("virtual-parameter-Fs").Data);
            var nco = this.host.Parameter<decimal>("virtual-parameter-ddc_0_nco_freq");

            // 125 MHz is a quarter of the 500 MHz Fs, and a quarter of 2^48 is 2^46.
            nco.Data = 125000000M;
            Assert.Equal(BigInteger.One << 46, this.host.Parameter<BigInteger>("ddc_0_phase_inc").Data);

            // In the other direction, 2^47 is half of 2^48, so the frequency is half of Fs: 250
            // MHz.
            this.host.Parameter<BigInteger>("ddc_0_phase_inc").Data = BigInteger.One << 47;
            Assert.Equal(250000000M, nco.Data);
        }

        [Fact]
        public void ApplySettingsWritesTheClockDividerToBothPairsAndRestoresThePairSelection()
        {
            // Pair 0 is chosen before the run; the register reading 1 afterwards shows that the
            // selection is put back after the divider goes to both pairs.
            this.host.Parameter<int>("virtual-parameter-PairSelect").Data = 0;
            this.host.Parameter<int>("virtual-parameter-ClkDivBuffer").Data = 3;

            this.host.Run("ApplySettings");

            Assert.Equal(new BigInteger(3), this.host.Read("reg_clock_divider"));
            Assert.Equal(new BigInteger(1), this.host.Read("reg_pair_select"));
        }

        [Fact]
        public void SampleRateAboveTheChipsLimitIsRefused()
        {
            // 1.1 GHz is above the limit: TrySetData returns false and hands back an error result.
            Assert.False(this.host.Parameter<decimal>("virtual-parameter-Fs").TrySetData(1100000000M, out ValidationResult result));
            Assert.True(result.IsError);
        }
    
        [Fact]
        public void AnalogInputsWizardWritesEachPairsBiasAndReferenceAndAppliesThem()
        {
            var wizard = this.host.Chip.Wizards.Single(w => w.Id == "AnalogInputs");
            // The view model gets the chip, the wizard and a message box that answers Ok. Its
            // steps' parameters are gathered into one list, so each can be found by id.
            var viewModel = new WizardViewModel(this.host.Chip, wizard, new NoMessageBox(), new EventMediator());
            var parameters = viewModel.Steps.SelectMany(s => s.Parameters).ToList();
            Assert.False(viewModel.HasLoadErrors);
            parameters.Single(p => p.Id == "trm_vref_1p8_0").SetParameterValue(5);
            parameters.Single(p => p.Id == "trm_vref_1p8_1").SetParameterValue(9);
            parameters.Single(p => p.Id == "trm_ibias_1p8_bufp_1").SetParameterValue(7);

            viewModel.SubmitButton.Click();

            // The reference goes to the page of its pair; the bias register is shared, the last pair's value stays.
            var vref = (IPagedDeviceParameter<int>)this.host.Parameter<int>("trm_vref_1p8");
            Assert.Equal(5, vref.GetData(0, DeviceDataLevel.Device));
            Assert.Equal(9, vref.GetData(1, DeviceDataLevel.Device));
            Assert.Equal(new BigInteger(7), this.host.Read("reg_trm_ibias"));
        }

        /// <summary>
        /// Answers every message box with Ok.
        /// </summary>
        private sealed class NoMessageBox : IMessageBoxService
        {
            public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters) => MessageBoxResult.Ok;
        }
    }
}
