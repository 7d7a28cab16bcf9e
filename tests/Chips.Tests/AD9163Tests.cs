/*
 * Drives the AD9163 chip's virtual parameters through a ChipHost and checks the register fields
 * and sequence results they produce. The NCO frequency becomes a 48-bit tuning word, with any
 * remainder kept as a delta over a modulus. The analog gain becomes a full-scale current code. The
 * NCO update sequence writes its request and then raises an error.
 */
using System;
using System.Numerics;
using Xunit;

namespace Chips.Tests
{
    public class AD9163Tests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from a freshly loaded
        /// chip with its default values.
        /// </summary>
        private readonly ChipHost host = ChipHost.Load("Chip.AD9163", "AD9163");

        [Fact]
        public void NcoFrequencyGivesTheTuningWordModulusAndDeltaAtTheDacRate()
        {
            // 1.25 GHz at 5 GHz is an exact 48-bit word, 2^46.
            this.host.Parameter<decimal>("virtual-parameter-MainFTW").Data = 1250000000m;
            Assert.Equal(BigInteger.Pow(2, 46), this.host.Parameter<BigInteger>("FTW").Data);
            Assert.Equal(BigInteger.Zero, this.host.Parameter<BigInteger>("ACC_DELTA").Data);
            // 2^46 across six bytes is 0x40 followed by five zero bytes, so FTW_5 is expected to
            // hold that top byte.
            Assert.Equal(new BigInteger(0x40), this.host.Read("FTW_5"));

            // 1 GHz at 3 GHz is a third: the word is floor(2^48 / 3), and 2^48 mod 3 = 1 goes to delta/modulus 1/3.
            this.host.Parameter<decimal>("virtual-parameter-FDAC").Data = 3000000000m;
            this.host.Parameter<decimal>("virtual-parameter-MainFTW").Data = 1000000000m;
            Assert.Equal(BigInteger.Pow(2, 48) / 3, this.host.Parameter<BigInteger>("FTW").Data);
            Assert.Equal(new BigInteger(3), this.host.Parameter<BigInteger>("ACC_MODULUS").Data);
            Assert.Equal(BigInteger.One, this.host.Parameter<BigInteger>("ACC_DELTA").Data);
        }

        [Fact]
        public void NcoFrequencyWithFractionalHertzKeepsTheFractionInDeltaAndModulus()
        {
            // 1000000000.5 Hz at 3 GHz: the word is floor(2000000001 / 6e9 * 2^48), and the dropped fraction is
            // 1620023/1953125.
            this.host.Parameter<decimal>("virtual-parameter-FDAC").Data = 3000000000m;
            this.host.Parameter<decimal>("virtual-parameter-MainFTW").Data = 1000000000.5m;

            // This word is 46912 above the 1 GHz word floor(2^48/3), because the extra half hertz
            // adds 2^48 / 6e9, about 46912.5 steps.
            Assert.Equal(new BigInteger(93824992283797), this.host.Parameter<BigInteger>("FTW").Data);
            // The modulus comes from reducing the fraction. 6e9 is 2^10 · 3 · 5^9 and 2000000001
            // is 3 · 666666667, so the word is 666666667 · 2^38 / 5^9. Only 5^9 = 1953125 is left
            // as the denominator.
            Assert.Equal(new BigInteger(1953125), this.host.Parameter<BigInteger>("ACC_MODULUS").Data);
            Assert.Equal(new BigInteger(1620023), this.host.Parameter<BigInteger>("ACC_DELTA").Data);
        }

        [Fact]
        public void NcoFrequencyAboveHalfTheDacRateIsRefusedWithoutTheDdrFilter()
        {
            var frequency = this.host.Parameter<decimal>("virtual-parameter-MainFTW");

            // 3 GHz is above half of the 5 GHz rate a fresh host uses (the rate that made 1.25 GHz
            // give 2^46). The set is therefore expected to fail; its result is discarded and only
            // the unchanged FTW is checked.
            frequency.TrySetData(3000000000m, out _);

            Assert.Equal(BigInteger.Zero, this.host.Parameter<BigInteger>("FTW").Data);
            // 2 GHz is under half the rate, so it goes through and gives a non-zero word.
            frequency.Data = 2000000000m;
            Assert.NotEqual(BigInteger.Zero, this.host.Parameter<BigInteger>("FTW").Data);
        }

        [Fact]
        public void AnalogGainSetsTheFullScaleCurrentCode()
        {
            this.host.Parameter<decimal>("virtual-parameter-AnalogGain").Data = 24m;

            // 512 is 0x200, and ANA_FSC1 is expected to carry the bits above the low byte, which
            // are 2.
            Assert.Equal(new BigInteger(512), this.host.Parameter<BigInteger>("ana_full_scale_current").Data);
            Assert.Equal(new BigInteger(2), this.host.Read("ANA_FSC1"));
        }

        [Fact]
        public void NcoFrequencyUpdateRequestsTheLoadAndReportsAMissingAcknowledge()
        {
            // The load is expected to go unacknowledged on the virtual device, so the sequence
            // fails. ThrowsAny accepts any exception type, and ToString includes inner exceptions
            // in the text searched.
            var error = Assert.ThrowsAny<Exception>(() => this.host.Run("@NCOFrequencyUpdate"));

            Assert.Contains("FTW was not updated", error.ToString());
            // The request bit was written before the acknowledge check failed, so it still reads
            // back as 1.
            Assert.Equal(BigInteger.One, this.host.Read("NCO_FTW_UPDATE"));
        }
    }
}
