/*
 * Tests the AD9172 board plugins, with the AD9528 and AD9172 chip plugins and the virtual GPIO
 * read and write handlers registered under their installer names. The EBZ and FMC setup sequences
 * run on boards acquired through AD9154BoardTests, with board and DAC virtual parameters set
 * first, and are checked by clock-chip registers and GPIO pins. A transmit-enable test follows a
 * board parameter down to the DAC's paged parameter, and the wizard tests check how mode, clock
 * source and board reference choices change dependent parameters and whether the commit succeeds.
 */
using System.Linq;
using System.Numerics;
using Boards.Tests;
using Castle.MicroKernel.Registration;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Events;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.VirtualSupport.Protocol;
using DortaTor.Csa.Transactions;
using Xunit;

namespace BoardPlugins.Tests
{
    public class AD9172BoardTests
    {
        // The virtual controller's GPIO handlers under the names the hardware installer gives them.
        private readonly BoardHost host = BoardHost.Load(
            c => c.Register(
                Component.For<ProtocolHandler>().ImplementedBy<GpioWriteHandler>().Named("Hardware.VirtualSupport.GpioWrite").LifestyleTransient(),
                Component.For<ProtocolHandler>().ImplementedBy<GpioReadHandler>().Named("Hardware.VirtualSupport.GpioRead").LifestyleTransient()),
            "Chip.AD9528",
            "Chip.AD9172",
            "Board.AD9172");

        /// <summary>
        /// Virtual parameters are stored under the virtual-parameter- prefix; a wrong T makes the
        /// cast throw.
        /// </summary>
        private static IDeviceParameter<T> Parameter<T>(IDevice device, string id) => (IDeviceParameter<T>)device.Parameters["virtual-parameter-" + id];

        [Fact]
        public void EbzSetupProgramsTheAD9528ForTheDacReferenceAndFpgaClock()
        {
            // Register reads go to chips[0], the first memory chip; chips[1] is the DAC.
            var board = AD9154BoardTests.Acquire(this.host, "AD9172");
            var chips = board.Children.OfType<StandardMemoryChip>().ToArray();
            var dac = chips[1];
            // Board-level inputs go on the board, the DAC clock, lane rate, PLL and reference on
            // the DAC.
            Parameter<int>(board, "SetupBrdRefClk").Data = 3;
            Parameter<decimal>(board, "SetupSysrefClk").Data = 7680000m;
            Parameter<decimal>(dac, "SetupDACCLK").Data = 5898240000m;
            Parameter<decimal>(dac, "SetupLaneRate").Data = 9830400000m;
            Parameter<bool>(dac, "SetupEnablePLL").Data = true;
            Parameter<decimal>(dac, "SetupRealRefClk").Data = 245760000m;

            BoardHost.Run(board, "@AD9172-EBZSetup");

            Assert.Equal(new ulong[] { 2, 4 }, new ushort[] { 0x100, 0x104 }.Select(a => AD9154BoardTests.Read(chips[0], a)));
        }

        [Fact]
        public void EbzSetupCompletesInDcTestMode()
        {
            // Same inputs as the EBZ test except a lower SysrefClk and DC test mode on; the test
            // passes if the sequence runs to its end.
            var board = AD9154BoardTests.Acquire(this.host, "AD9172");
            var dac = board.Children.OfType<StandardMemoryChip>().ToArray()[1];
            Parameter<int>(board, "SetupBrdRefClk").Data = 3;
            Parameter<decimal>(board, "SetupSysrefClk").Data = 960000m;
            Parameter<decimal>(dac, "SetupDACCLK").Data = 5898240000m;
            Parameter<decimal>(dac, "SetupLaneRate").Data = 9830400000m;
            Parameter<bool>(dac, "SetupEnablePLL").Data = true;
            Parameter<decimal>(dac, "SetupRealRefClk").Data = 245760000m;
            Parameter<bool>(dac, "SetupDCTestModeEn").Data = true;

            // DC test mode has no FPGA clock, so the AD9528 output that feeds it is left unset.
            BoardHost.Run(board, "@AD9172-EBZSetup");
        }

        [Fact]
        public void FmcSetupProgramsTheHmc7044AndSelectsTheClockSourceByGpio()
        {
            var board = AD9154BoardTests.Acquire(this.host, "AD9172FMC");
            var chips = board.Children.OfType<StandardMemoryChip>().ToArray();
            var dac = chips[1];
            // ClockOrDacConfig is a board parameter; the DAC clock and lane rate stay on the DAC.
            Parameter<int>(board, "ClockOrDacConfig").Data = 1;
            Parameter<decimal>(dac, "SetupDACCLK").Data = 5898240000m;
            Parameter<decimal>(dac, "SetupLaneRate").Data = 9830400000m;
            Assert.True(board.Sequences.TryGetSequence("@AD917x-FMCEBZSetup", out var setup));
            // What the wizard hands the sequence: the HMC7044 clocks the DAC with a 245.76 MHz reference from its
            // 122.88 MHz board reference.
            dynamic properties = setup;
            properties.DacRefClkin = 245760000.0;
            properties.HmcRefClkin = 122880000.0;
            properties.DacClkSource = 0;
            properties.DirDacClkSource = 0;
            TransactionManager.ExecuteTransaction(setup);
            setup.TryThrow();

            Assert.Equal(new ulong[] { 12, 0x73, 47, 0x60 }, new ushort[] { 0x35, 0xDC, 0x03, 0x01 }.Select(a => AD9154BoardTests.Read(chips[0], a)));
            // The GPIO read handler is taken from the controller by name and read after the
            // sequence, so the pins show what the setup left.
            var read = (GpioReadHandler)board.Controller.ProtocolHandlerManager.GetHandler("GpioRead", null);
            read.Port = 0;
            // Mask 0xFF reads the eight low pins of port 0; a result of 1 means only pin 0 is
            // high.
            read.PortMask = 0xFF;
            TransactionManager.ExecuteTransaction(read);
            Assert.True(read.TryGetResult(out BigInteger pins));
            Assert.Equal(new BigInteger(1), pins);
        }

        [Fact]
        public void TransmitEnableOfTheBoardSetsTheDacTransmitEnableOfItsMainDac()
        {
            var board = AD9154BoardTests.Acquire(this.host, "AD9172");
            var dac = board.Children.OfType<StandardMemoryChip>().Last();

            // A changed transmit enable runs AD9172-GPIO-Write.
            Parameter<int>(board, "DACTX0EN").Data = 0;

            // SPI_TXEN is paged, one wrapper per main DAC; the change reached page 0 only.
            var txEnable = (IPagedDeviceParameter<bool>)dac.Parameters["SPI_TXEN"];
            Assert.False(txEnable.Wrappers[0].Data);
            Assert.True(txEnable.Wrappers[1].Data);
            // Main DAC 1 selected last, for the write of its power-down register.
            Assert.Equal(0x80UL, AD9154BoardTests.Read(dac, 0x008));
        }

        [Fact]
        public void EbzWizardTakesTheLinkOfTheChosenModeFromTheModeTableOfTheBoardPlugin()
        {
            var board = this.host.Board("AD9172");
            var dac = board.Children.OfType<ChipBase>().Last();
            var wizard = board.Wizards.Single(w => w.Id == "AD9172Setup");
            var viewModel = new WizardViewModel(board, wizard, null, new EventMediator(), true);
            var parameters = viewModel.Steps.SelectMany(s => s.Parameters).ToList();

            // Opened on JESD mode 0, its first row: M 2, L 1.
            Assert.False(viewModel.HasLoadErrors);
            Assert.Equal(2, parameters.GetDeviceParameterViewModel<int>("M_NAME").ParameterValue);
            var jesdMode = parameters.Single(p => p.Id == "SetupJESDmode");
            // Mode 1 is chosen and the controller notified, which loads that row's link values;
            // they reach the DAC only with the commit.
            jesdMode.SetParameterValue(1);
            wizard.Controller.ParameterDataChanged(jesdMode);
            parameters.GetDeviceParameterViewModel<decimal>("SetupSysrefClk").ParameterValue = 7680000m;
            Assert.True(viewModel.CommitDeferredParameters());

            // Mode 1's row gives M 4 and L 8, where mode 0's row gave M 2.
            Assert.Equal(4, Parameter<int>(dac, "M_NAME").Data);
            Assert.Equal(8, Parameter<int>(dac, "L_NAME").Data);
            Assert.Equal(7680000m, Parameter<decimal>(board, "SetupSysrefClk").Data);
            // The desired reference clock of the board is refused below 30 MHz.
            Assert.False(Parameter<decimal>(board, "SetupDesiredClk").TrySetData(20000000m, out _));
        }

        [Fact]
        public void FmcWizardTurnsTheDacPllOffForADirectDacClock()
        {
            var board = this.host.Board("AD9172FMC");
            var wizard = board.Wizards.Single(w => w.Id == "AD9172FMCSetup");
            var viewModel = new WizardViewModel(board, wizard, null, new EventMediator(), true);
            var parameters = viewModel.Steps.SelectMany(s => s.Parameters).ToList();

            // Opened with the HMC7044 clocking the DAC: the DAC PLL on, no direct clock choice.
            Assert.False(viewModel.HasLoadErrors);
            Assert.True(parameters.GetDeviceParameterViewModel<bool>("SetupEnablePLL").ParameterValue);
            Assert.False(parameters.GetDeviceParameterViewModel<int>("SetupDirClkSourceFMC").ParameterIsEnabled);
            var source = parameters.Single(p => p.Id == "SetupDacClkSourceFMC");
            // After the notice the controller turns the DAC PLL off, sets the reference source to
            // 1 and enables the direct clock choice, as the assertions below check.
            source.SetParameterValue(1);
            wizard.Controller.ParameterDataChanged(source);
            Assert.True(viewModel.CommitDeferredParameters());

            Assert.False(Parameter<bool>(board.Children.OfType<ChipBase>().Last(), "SetupEnablePLL").Data);
            Assert.Equal(1, Parameter<int>(board, "SetupDacClkSourceFMC").Data);
            Assert.Equal(1, Parameter<int>(board, "SetupRefClkSourceFMC").Data);
            Assert.True(parameters.GetDeviceParameterViewModel<int>("SetupDirClkSourceFMC").ParameterIsEnabled);
            // A board reference of another frequency is refused below 1.92 MHz.
            Assert.False(((IDeviceParameter<long>)board.Parameters["virtual-parameter-SetupBrdRefClkOtherFMC"]).TrySetData(1000000, out _));
        }

        [Fact]
        public void FmcWizardRefusesABoardReferenceThatGivesTheDacPllAFractionalNDivider()
        {
            var board = this.host.Board("AD9172FMC");
            var wizard = board.Wizards.Single(w => w.Id == "AD9172FMCSetup");
            var viewModel = new WizardViewModel(board, wizard, null, new EventMediator(), true);
            var parameters = viewModel.Steps.SelectMany(s => s.Parameters).ToList();
            var reference = parameters.Single(p => p.Id == "SetupBrdRefClkFMC");

            // 122.88 MHz: the 2.94912 GHz DAC clock, tripled into the VCO band, is 9 times 8 x 122.88 MHz.
            reference.SetParameterValue(1);
            wizard.Controller.ParameterDataChanged(reference);
            // Setting the reference and notifying the controller recomputes N from it.
            Assert.Equal(9, parameters.GetDeviceParameterViewModel<int>("SetupDivisor_N").ParameterValue);
            // An integer N lets the commit through.
            Assert.True(viewModel.CommitDeferredParameters());

            // 491.52 MHz: N would be 2.25, so N keeps 9 and the wizard does not finish.
            reference.SetParameterValue(4);
            wizard.Controller.ParameterDataChanged(reference);
            Assert.Equal(9, parameters.GetDeviceParameterViewModel<int>("SetupDivisor_N").ParameterValue);
            Assert.False(viewModel.CommitDeferredParameters());
        }
    }
}
