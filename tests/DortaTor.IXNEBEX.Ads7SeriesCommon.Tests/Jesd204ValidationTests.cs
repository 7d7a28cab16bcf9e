/*
 * Checks the transmit data validator against vector shape, the sample multiple it derives from the
 * link parameters, and the link validator's limits on link count and lanes per link. Failed checks
 * are asserted on the message they leave behind.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
using Xunit;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Tests
{
    public class Jesd204ValidationTests
    {
        private static ushort[][] Vector(int dacs, params int[] lengths)
        {
            var v = new ushort[dacs][];
            // One length gives every converter that many samples. Several lengths give one per
            // converter, so Vector(2, 128, 64) makes rows of 128 and 64.
            for (int i = 0; i < dacs; i++) v[i] = new ushort[lengths.Length == 1 ? lengths[0] : lengths[i]];
            return v;
        }

        [Fact]
        public void VectorIsCheckedAgainstTheLinkParameters()
        {
            var p = new Jesd204Params { M = 2, L = 4, F = 4, S = 1, Np = 16 };
            var validator = new Jesd204DataValidatorTx();

            Assert.True(validator.IsValid(Vector(2, 128), p));
            Assert.False(validator.IsValid(Vector(1, 128), p));
            Assert.Contains("M parameter", validator.Message);
            Assert.False(validator.IsValid(Vector(2, 128, 64), p));
            Assert.Contains("same", validator.Message);
            // 96 samples per converter is not a multiple of the 64 these parameters require.
            Assert.False(validator.IsValid(Vector(2, 96), p));
            Assert.Contains("multiple of 64", validator.Message);
        }

        [Fact]
        public void RequiredSampleMultipleFollowsFramesAndLaneWords()
        {
            int multiple, min;
            Jesd204DataValidatorTx.GetRequiredSampleMultiple(new Jesd204Params { M = 2, L = 4, F = 4, S = 1, Np = 16 }, 64, out multiple, out min);
            Assert.Equal(64, multiple);
            Assert.Equal(64, min);

            // 12-bit samples on 3 octets per frame: the step must hold whole frames and whole 32-bit lane words.
            Jesd204DataValidatorTx.GetRequiredSampleMultiple(new Jesd204Params { M = 1, L = 1, F = 3, S = 2, Np = 12 }, 1, out multiple, out min);
            // 3 octets hold 2 twelve-bit samples, and a 32-bit lane word holds 4 octets. 12 octets
            // is the first length that is both whole frames and whole lane words: 4 frames, or 8
            // samples.
            Assert.Equal(8, multiple);
            Assert.Equal(48, min);
        }

        [Fact]
        public void LinkCountAndLanesPerLinkAreLimited()
        {
            var validator = new Jesd204LinkValidator();
            string msg;
            Assert.True(validator.IsValid(2, new Jesd204Params { L = 4 }, out msg));
            Assert.False(validator.IsValid(3, new Jesd204Params { L = 1 }, out msg));
            Assert.Contains("1 or 2", msg);
            Assert.False(validator.IsValid(2, new Jesd204Params { L = 5 }, out msg));
            // Zero lanes per link is refused as well as too many.
            Assert.False(validator.IsValid(1, new Jesd204Params { L = 0 }, out msg));
        }
    }
}
