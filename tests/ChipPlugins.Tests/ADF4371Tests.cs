using System.IO;
using System.Linq;
using System.Numerics;
using Chips.Tests;
using Xunit;

namespace ChipPlugins.Tests
{
    public class ADF4371Tests
    {
        private readonly ChipHost host = ChipHost.Load("Chip.ADF4371", "ADF4371");

        [Fact]
        public void PfdFrequencyFollowsTheReferenceDoublerAndRCounter()
        {
            this.host.Parameter<decimal>("virtual-parameter-RefFreq").Data = 100000000M;
            this.host.Parameter<int>("REF_DOUB").Data = 1;
            this.host.Parameter<byte>("R_WORD").Data = 1;
            this.host.Run("ApplySettings");

            Assert.Equal(200000000M, this.host.Parameter<decimal>("virtual-parameter-PFDFreq").Data);
            Assert.Equal(new BigInteger(1), this.host.Read("reg_r"));

            // An R counter of 0 counts as 32.
            this.host.Parameter<byte>("R_WORD").Data = 0;
            Assert.Equal(6250000M, this.host.Parameter<decimal>("virtual-parameter-PFDFreq").Data);
        }

        [Fact]
        public void NValueIsTheIntegerWordPlusTheFractionsOverTwoToThe25()
        {
            this.host.Parameter<BigInteger>("MOD2WORD").Data = 4;
            this.host.Parameter<BigInteger>("FRAC2WORD").Data = 2;
            this.host.Parameter<BigInteger>("FRAC1WORD").Data = 1 << 24;
            this.host.Parameter<BigInteger>("BIT_INTEGER_WORD").Data = 50;

            Assert.Equal(50M + (16777216M + 0.5M) / 33554432M, this.host.Parameter<decimal>("virtual-parameter-N").Data);
        }
    
        [Fact]
        public void VcoCalReadLogsTheBandAndReadbacksToTheTableAndClearTableLeavesItsHeader()
        {
            const string Header = "\"VCO Frequency\",\"VCO Core\",\"VCO Band\",\"VCO Bias\"";
            var file = Path.Combine(ChipHost.PluginsFolder, "Chip.ADF4371", "VCOCalibrationBypassReadbackData.csv");
            this.host.Parameter<BigInteger>("readback_1").Data = 4;
            this.host.Write("reg_readback1");
            this.host.Parameter<BigInteger>("VCO_DATA_READBACK").Data = 0x55;
            this.host.Write("reg_readback0");
            try
            {
                this.host.Run("@VCOCalRead");

                // Register 111 is one-hot: 4 is band 3; register 110 gives the voltage, then the bias.
                Assert.Equal("\"5000000000\",\"3\",\"85\",\"85\"", File.ReadAllLines(file).Last());
                Assert.Equal(new BigInteger(3), this.host.Parameter<BigInteger>("VCO_FSM_READBACK").Data);
            }
            finally
            {
                this.host.Run("@ClearTable");
            }

            Assert.Equal(Header, File.ReadAllText(file));
        }
    
        [Fact]
        public void EachSweepStepMovesTheVcoFrequencyOnByTheSpacingAndAppliesIt()
        {
            this.host.Parameter<int>("virtual-parameter-SweepTimeDelay").Data = 1;

            this.host.Run("@SweepStep");
            Assert.Equal(5001000000M, this.host.Parameter<decimal>("virtual-parameter-SweepCurrFreq").Data);
            this.host.Run("@SweepStep");

            Assert.Equal(5002000000M, this.host.Parameter<decimal>("virtual-parameter-SweepCurrFreq").Data);
            Assert.Equal(5002000000M, this.host.Parameter<decimal>("virtual-parameter-VCOfreq").Data);
        }
    }
}
