using System.Linq;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using Xunit;

namespace AdcCaptureChips.Tests
{
    public class AD9208BoardTests
    {
        // When the carrier loads its FPGA chip, the board binds its AD9208 to it and names it after the carrier:
        // the link the chip is set to reaches the FPGA chip's link registers.
        [Fact]
        public void BoardBindsItsChipToTheCarrierFpga()
        {
            var host = AdcHost.Load("Chip.GenericFpga", "Chip.AD9208", "Board.AD9208");
            var (board, carrier) = host.BoardOnCarrier("AD9208-3000", "ADS8-V1", "Chip.AD9208.AD9208FpgaADS8");
            var chip = board.Children.OfType<ChipBase>().Single();
            var fpga = carrier.Children.OfType<ChipBase>().Single();

            ((IDeviceParameter<int>)chip.Parameters["jtx_m_cfg"]).Data = 1;
            ((IDeviceParameter<int>)chip.Parameters["jtx_l_cfg"]).Data = 3;

            Assert.Equal("ADS8-V1", ((IDeviceParameter<string>)chip.Parameters["virtual-parameter-fpgaName"]).Data);
            Assert.Equal(1, ((IDeviceParameter<int>)fpga.Parameters["link0_m_param"]).Data);
            Assert.Equal(3, ((IDeviceParameter<int>)fpga.Parameters["link0_l_param"]).Data);
        }
    }
}
