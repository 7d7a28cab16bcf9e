/*
 * Checks AD9154 parameters that are paged per DAC: each DUC's NCO frequency lands in the tuning
 * word of its own page, phase adjust tops out at its highest code, SERDES lane enables map onto
 * PHY power-down bits, and @CheckAndUpdateNco writes only the changed page and sets that page's
 * update request. The Ftw helper reaches one page's view of the paged FTW parameter through its
 * wrappers.
 */
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using Xunit;

namespace Chips.Tests
{
    public class AD9154Tests
    {
        private readonly ChipHost host = ChipHost.Load("Chip.AD9154", "AD9154");

        /// <summary>
        /// Casts the paged FTW parameter and returns the wrapper for one page, which is used as an
        /// ordinary BigInteger parameter.
        /// </summary>
        private IDeviceParameter<BigInteger> Ftw(int page) =>
            (IDeviceParameter<BigInteger>)((IPagedDeviceParameter)this.host.Chip.Parameters["FTW"]).Wrappers[page];

        [Fact]
        public void NcoFrequencyOfEachDucGoesToTheTuningWordOfItsPage()
        {
            this.host.Parameter<decimal>("virtual-parameter-duc_1_nco_freq").Data = 375000000m;

            // Only page 1 changes, and page 0's tuning word stays zero.
            Assert.Equal(BigInteger.Pow(2, 46), this.Ftw(1).Data);
            Assert.Equal(BigInteger.Zero, this.Ftw(0).Data);
        }

        [Fact]
        public void HighestPhaseAdjustTheRangeTakesGivesTheHighestPositiveCode()
        {
            // 13.999 sits at the top of the range and maps to 4095 on page 0.
            this.host.Parameter<double>("virtual-parameter-PhaseAdj0").Data = 13.999;

            Assert.Equal(new BigInteger(4095), ((IDeviceParameter<BigInteger>)((IPagedDeviceParameter)this.host.Chip.Parameters["phase_adj"]).Wrappers[0]).Data);
        }

        [Fact]
        public void DisabledSerdesLanePowersItsPhyDown()
        {
            this.host.Parameter<bool>("virtual-parameter-EN_SERDIN3").Data = false;

            // Disabling lane 3 sets bit 3 of PD_SERDES; writing 0xF0 powers down lanes 4 to 7, so
            // lane 3 then reads as enabled and lane 4 as disabled.
            Assert.Equal(new BigInteger(0x08), this.host.Read("PD_SERDES"));
            this.host.Parameter<byte>("spi_pd_phy").Data = 0xF0;
            Assert.True(this.host.Parameter<bool>("virtual-parameter-EN_SERDIN3").Data);
            Assert.False(this.host.Parameter<bool>("virtual-parameter-EN_SERDIN4").Data);
        }

        [Fact]
        public void CheckAndUpdateNcoWritesTheChangedPageAndPulsesItsUpdateRequestOnly()
        {
            this.Ftw(1).Data = 0x123456;
            // Page 1's state in FTW_0 is taken before the run to show that it was dirty.
            var dirty = ((IPagedRegister)this.host.Register("FTW_0")).GetState(1);

            this.host.Run("@CheckAndUpdateNco");

            Assert.Equal(BitElementState.Dirty, dirty);
            // The new tuning word reaches DAC1's page of the device.
            Assert.Equal(new BigInteger(0x123456), this.Ftw(1).GetData(DeviceDataLevel.Device));
            Assert.NotEqual(BitElementState.Dirty, ((IPagedRegister)this.host.Register("FTW_0")).GetState(1));
            // The update request reads 0 while page 0 is active and 1 once page 1 is made active.
            Assert.Equal(BigInteger.Zero, this.host.Read("NCO_FTW_UPDATE"));
            ((IPagedRegister)this.host.Register("NCO_FTW_UPDATE")).PageGroup.ActivePageIndex = 1;
            Assert.Equal(BigInteger.One, this.host.Read("NCO_FTW_UPDATE"));
        }
    }
}
