/*
 * Tests the AD9172 chip's per-DAC paged parameters, its NCO update sequence, its setup wizard and
 * its setup sequence against a virtual register controller. Paged fields are reached through the
 * Page helper, so a value can be checked on one DAC without switching the active page. One theory
 * swaps in a GPIO-driven SPI controller whose static hooks record written words and refuse chosen
 * addresses. This shows how the update sequence stops on a failed write. The setup tests write
 * CHIP_REVISION to the device first, because the setup results differ by that revision.
 */
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Events;
using DortaTor.Csa.Dialogs;
using Xunit;

namespace Chips.Tests
{
    public class AD9172Tests
    {
        private readonly ChipHost host = ChipHost.Load("Chip.AD9172", "AD9172");

        /// <summary>
        /// Casts the chip parameter to its paged form and returns the wrapper at the given page
        /// index. The casts throw if the parameter is not paged or its wrapper is not of type T.
        /// </summary>
        private IDeviceParameter<T> Page<T>(string uniqueId, int page) =>
            (IDeviceParameter<T>)((IPagedDeviceParameter)this.host.Chip.Parameters[uniqueId]).Wrappers[page];

        [Fact]
        public void MainNcoFrequencyAndFullScaleCurrentGoToTheFieldsOfTheirDac()
        {
            // An 8 GHz DAC clock makes 2 GHz a quarter of the rate, whose 48-bit word is 2^46.
            this.host.Parameter<decimal>("virtual-parameter-SetupDACCLK").Data = 8000000000m;

            this.host.Parameter<decimal>("virtual-parameter-MainNCOFrequency_1").Data = 2000000000m;
            this.host.Parameter<decimal>("virtual-parameter-MainFullScaleCurrent_1").Data = 21.875m;

            // Only DAC 1's page holds the word; page 0 keeps its default of zero.
            Assert.Equal(BigInteger.Pow(2, 46), this.Page<BigInteger>("DDSM_FTW", 1).Data);
            Assert.Equal(BigInteger.Zero, this.Page<BigInteger>("DDSM_FTW", 0).Data);
            // A full-scale current of 21.875 becomes code 256 on page 1.
            Assert.Equal(new BigInteger(256), this.Page<BigInteger>("fsc_ctrl", 1).Data);
            // A refusal shows up as a false return from TrySetData, not as an exception.
            Assert.False(this.host.Parameter<decimal>("virtual-parameter-MainFullScaleCurrent_0").TrySetData(28m, out _));
        }

        [Fact]
        public void NcoUpdateSequencePulsesTheUpdateRequestOfTheChangedPageOnly()
        {
            // Marks only page 1 as changed, so the sequence should set the update request on page
            // 1 and leave page 0 alone.
            this.Page<bool>("DDSM_FTW_LOAD_REQ", 1).Data = true;

            this.host.Run("@AD9174NCOUpdateSequence");

            // The first read is of the page group's current active page and must show no request.
            // Switching the group to page 1 then reads DAC 1's copy of the register, which holds
            // the request.
            Assert.Equal(BigInteger.Zero, this.host.Read("DDSM_FTW_UPDATE"));
            ((IPagedRegister)this.host.Register("DDSM_FTW_UPDATE")).PageGroup.ActivePageIndex = 1;
            Assert.Equal(BigInteger.One, this.host.Read("DDSM_FTW_UPDATE"));
        }

        [Theory]
        [InlineData(0x008)] // the page select
        [InlineData(0x113)] // the update request
        public void NcoUpdateSequenceStopsWithTheErrorWhenItsPageSelectOrUpdateWriteFails(int failingAddress)
        {
            // A local host replaces the field's one. It is parented by a controller node whose
            // SpiController drives GpioSpiDevice, so the bytes of each SPI word can be seen and
            // refused.
            var host = ChipHost.Load("Chip.AD9172", "AD9172", (controller, chips) => new ChipHost.ControllerNode(new SpiController(typeof(GpioSpiDevice))));
            ((IDeviceParameter<bool>)((IPagedDeviceParameter)host.Chip.Parameters["DDSM_FTW_LOAD_REQ"]).Wrappers[1]).Data = true;
            // Written and Refuses are static on GpioSpiDevice, so writes made while loading and by
            // earlier tests are cleared here.
            GpioSpiDevice.Written.Clear();
            // Words are little endian: data, then the address.
            GpioSpiDevice.Refuses = bytes => bytes[1] + (bytes[2] << 8) == failingAddress;
            try
            {
                // Either refused write must make the sequence fail rather than carry on.
                Assert.ThrowsAny<System.Exception>(() => host.Run("@AD9174NCOUpdateSequence"));
            }
            finally
            {
                // The reset sits in finally so that a failed assertion does not leave the refusal
                // in place for later tests sharing the static hook.
                GpioSpiDevice.Refuses = null;
            }

            // After a failed page select no update request reaches the page that was selected before.
            Assert.DoesNotContain(GpioSpiDevice.Written, w => w[1] == 0x13 && w[2] == 0x01);
        }

        [Fact]
        public void SetupWizardTakesTheLinkParametersAndInterpolationsOfTheChosenModeFromTheModeTable()
        {
            // The wizard is taken from the chip by its id, and the view model builds its steps
            // from it.
            var wizard = this.host.Chip.Wizards.Single(w => w.Id == "AD917xSetup");
            var viewModel = new WizardViewModel(this.host.Chip, wizard, new NoMessageBox(), new EventMediator());
            // The parameters of all steps are flattened so any of them can be found by id,
            // whatever step holds it.
            var parameters = viewModel.Steps.SelectMany(s => s.Parameters).ToList();
            var jesdMode = parameters.Single(p => p.Id == "SetupJESDmode");

            // Opened on single link: JESD mode 0, its first row (M 2, L 1), channel x1 and datapath x8.
            Assert.False(viewModel.HasLoadErrors);
            Assert.Equal(2, parameters.GetDeviceParameterViewModel<int>("M_NAME").ParameterValue);
            Assert.Equal(8, parameters.GetDeviceParameterViewModel<int>("SetupDatapathInterp").ParameterValue);
            // The DAC clock is 368.64 MHz multiplied by the x8 datapath interpolation.
            Assert.Equal(368640000m * 8, parameters.GetDeviceParameterViewModel<decimal>("SetupDACCLK").ParameterValue);

            // Mode 1 has no datapath x8: the smallest it lists (x1) is taken, and the DAC clock follows.
            jesdMode.SetParameterValue(1);
            // The controller is told of the change so that the dependent values follow the new
            // mode.
            wizard.Controller.ParameterDataChanged(jesdMode);
            // The wizard's changes are deferred until committed; only after a successful commit do
            // the chip parameters checked below hold them.
            Assert.True(viewModel.CommitDeferredParameters());

            Assert.Equal(4, this.host.Parameter<int>("virtual-parameter-M_NAME").Data);
            Assert.Equal(8, this.host.Parameter<int>("virtual-parameter-L_NAME").Data);
            Assert.Equal(1, this.host.Parameter<int>("virtual-parameter-SetupDatapathInterp").Data);
            // With datapath x1 the DAC clock falls back to 368.64 MHz itself.
            Assert.Equal(368640000m, this.host.Parameter<decimal>("virtual-parameter-SetupDACCLK").Data);
            Assert.Equal(12500000000m, this.host.Parameter<decimal>("virtual-parameter-SetupMaxDataRate").Data);
            // A 20 MHz reference clock is refused after the mode change.
            Assert.False(this.host.Parameter<decimal>("virtual-parameter-SetupRealRefClk").TrySetData(20000000m, out _));
        }

        [Fact]
        public void SetupSequenceWritesLinkModeInterpolationsAndLaneCount()
        {
            // Each setting goes straight to the chip's virtual parameters, without the wizard.
            this.host.Parameter<int>("virtual-parameter-SetupLinkMode").Data = 1;
            this.host.Parameter<int>("virtual-parameter-SetupJESDmode").Data = 3;
            this.host.Parameter<int>("virtual-parameter-SetupChannelInterp").Data = 3;
            this.host.Parameter<int>("virtual-parameter-SetupDatapathInterp").Data = 4;
            this.host.Parameter<int>("virtual-parameter-L_NAME").Data = 2;
            this.host.Parameter<int>("virtual-parameter-NP_NAME").Data = 16;
            this.host.Parameter<int>("virtual-parameter-F_NAME").Data = 2;
            this.host.Parameter<int>("virtual-parameter-S_NAME").Data = 1;
            this.host.Parameter<decimal>("virtual-parameter-SetupDACCLK").Data = 4423680000m;
            // A chip of silicon revision 3 (the R2 setup).
            this.host.Register("CHIP_REVISION").Data = 3;
            // Setting Data changes only the map; Write sends the revision to the virtual device,
            // where the setup finds it.
            this.host.Write("CHIP_REVISION");

            this.host.Run("@AD917xSetup");

            // Datapath interpolation 4 lands in the upper nibble and channel interpolation 3 in
            // the lower: 0x43.
            Assert.Equal(new BigInteger((4 << 4) + 3), this.host.Read("INTERP_MODE"));
            // Link mode 1 is shifted to bit 3, with 3 in the low bits: 0x0B.
            Assert.Equal(new BigInteger((1 << 3) + 3), this.host.Read("LINK_EN"));
        }

        [Fact]
        public void SetupOfRevision4TakesTheR3DllSettingForItsClockAndStrobesTheSync()
        {
            this.host.Parameter<decimal>("virtual-parameter-SetupDACCLK").Data = 4000000000m;
            this.host.Register("CHIP_REVISION").Data = 4;
            this.host.Write("CHIP_REVISION");

            this.host.Run("@AD917xSetup");

            // Below 4.5 GHz the DLL gets 0x48 then 0x49 (0x68/0x69 otherwise); 0x3A ends cleared.
            Assert.Equal(new BigInteger(0x49), this.host.Read("DLL_CTRL"));
            Assert.Equal(BigInteger.Zero, this.host.Read("SYNC_CTRL"));
            Assert.Equal(new BigInteger(0x30), this.host.Read("TX_EN_CTRL"));
            // Only the low three bits of LINK_EN are checked, and they read 1 here.
            Assert.Equal(new BigInteger(0x01), this.host.Read("LINK_EN") & 7);
        }

        [Fact]
        public void SetupOfRevision0WritesTheJesdModeAndEnablesTheLinkWithoutDllSetup()
        {
            this.host.Parameter<decimal>("virtual-parameter-SetupDACCLK").Data = 4000000000m;
            this.host.Parameter<int>("virtual-parameter-SetupJESDmode").Data = 3;
            this.host.Parameter<int>("virtual-parameter-F_NAME").Data = 2;
            this.host.Register("CHIP_REVISION").Data = 0;
            this.host.Write("CHIP_REVISION");

            this.host.Run("@AD917xSetup");

            // The JESD mode and link 0 enabled; revision 0 has no DLL setup.
            Assert.Equal(new BigInteger(3), this.host.Read("JESD_MODE"));
            Assert.Equal(new BigInteger(0x01), this.host.Read("LINK_EN") & 7);
            Assert.Equal(BigInteger.Zero, this.host.Read("DLL_CTRL"));
        }

        [Fact]
        public void AChannelGainCodeOfZeroReadsAsTheLowestGainAndIsWrittenBackAsZero()
        {
            // Going through 2048 makes the following 0 a change of value, not a rewrite of what
            // the field already held.
            this.Page<BigInteger>("CHNL_GAIN", 0).Data = 2048;
            this.Page<BigInteger>("CHNL_GAIN", 0).Data = 0;

            var gain = this.host.Parameter<decimal>("virtual-parameter-ChannelGain_0");
            // Code 0 reads as -72.25, the lowest gain.
            Assert.Equal(-72.25m, gain.Data);
            // Moving the gain away and back makes the last set a real change, so writing -72.25
            // must produce code 0 again.
            gain.Data = 0m;
            gain.Data = -72.25m;
            Assert.Equal(BigInteger.Zero, this.Page<BigInteger>("CHNL_GAIN", 0).Data);
        }

        private sealed class NoMessageBox : IMessageBoxService
        {
            /// <summary>
            /// Answers every prompt with Ok, and no dialog is shown.
            /// </summary>
            public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters) => MessageBoxResult.Ok;
        }
    }
}
