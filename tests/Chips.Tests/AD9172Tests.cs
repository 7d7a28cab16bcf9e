using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using Xunit;

namespace Chips.Tests
{
    public class AD9172Tests
    {
        private readonly ChipHost host = ChipHost.Load("Chip.AD9172", "AD9172");

        private IDeviceParameter<T> Page<T>(string uniqueId, int page) =>
            (IDeviceParameter<T>)((IPagedDeviceParameter)this.host.Chip.Parameters[uniqueId]).Wrappers[page];

        [Fact]
        public void MainNcoFrequencyAndFullScaleCurrentGoToTheFieldsOfTheirDac()
        {
            this.host.Parameter<decimal>("virtual-parameter-SetupDACCLK").Data = 8000000000m;

            this.host.Parameter<decimal>("virtual-parameter-MainNCOFrequency_1").Data = 2000000000m;
            this.host.Parameter<decimal>("virtual-parameter-MainFullScaleCurrent_1").Data = 21.875m;

            Assert.Equal(BigInteger.Pow(2, 46), this.Page<BigInteger>("DDSM_FTW", 1).Data);
            Assert.Equal(BigInteger.Zero, this.Page<BigInteger>("DDSM_FTW", 0).Data);
            Assert.Equal(new BigInteger(256), this.Page<BigInteger>("fsc_ctrl", 1).Data);
            Assert.False(this.host.Parameter<decimal>("virtual-parameter-MainFullScaleCurrent_0").TrySetData(28m, out _));
        }

        [Fact]
        public void NcoUpdateSequencePulsesTheUpdateRequestOfTheChangedPageOnly()
        {
            this.Page<bool>("DDSM_FTW_LOAD_REQ", 1).Data = true;

            this.host.Run("@AD9174NCOUpdateSequence");

            Assert.Equal(BigInteger.Zero, this.host.Read("DDSM_FTW_UPDATE"));
            ((IPagedRegister)this.host.Register("DDSM_FTW_UPDATE")).PageGroup.ActivePageIndex = 1;
            Assert.Equal(BigInteger.One, this.host.Read("DDSM_FTW_UPDATE"));
        }
    }
}
