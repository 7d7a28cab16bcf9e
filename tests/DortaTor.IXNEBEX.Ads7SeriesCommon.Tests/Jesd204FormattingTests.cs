/*
 * Runs sample vectors through the transmit formatter chain into a memory image, then checks three
 * things: the byte layout, a round trip back through the receive chain, and refusal of vectors
 * that do not fill whole frames or lanes or that miss the converter count. FormatForMemory builds
 * the transmit side for every test. Each stage wraps the one before it, and only the outermost
 * stage's FormatData is called.
 */
using System.Collections.Generic;
using DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
using Xunit;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Tests
{
    public class Jesd204FormattingTests
    {
        // The vector download chain as the hardware plug-in joins it: samples -> nibbles -> frames -> lanes -> DDR image.
        private static byte[] FormatForMemory(Jesd204Params p, ushort[][] samples)
        {
            // Only one link's lanes go into the list, so the image holds a single link.
            var lanes = (byte[][])new Lanes(new Frames(new LinearMapping(new TypeFormatter(p, samples)))).FormatData();
            return new ADS7MemoryFormatter(new List<byte[][]> { lanes }).FormatData();
        }

        [Fact]
        public void TxChainPutsWholeFramesOnLanesAndInterleavesFourBytesPerLane()
        {
            var p = new Jesd204Params { M = 2, L = 2, F = 2, S = 1, N = 16, Np = 16 };
            var samples = new[] { new ushort[] { 0x1234, 0x5678 }, new ushort[] { 0x9ABC, 0xDEF0 } };

            // Two 16-bit samples per converter give 8 octets over 2 lanes, 4 per lane. The
            // expected image holds converter 0's samples as its first four bytes and converter 1's
            // as the next four, each sample high byte first.
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0x78, 0x9A, 0xBC, 0xDE, 0xF0 }, FormatForMemory(p, samples));
        }

        [Fact]
        public void CaptureOfADownloadedVectorDecodesToTheSameSamples()
        {
            var p = new Jesd204Params { M = 2, L = 1, F = 4, S = 1, N = 16, Np = 16 };
            var samples = new[] { new ushort[] { 0x1234, 0x0F0E, 0x8001, 0x7FFF }, new ushort[] { 0xABCD, 0x0102, 0xFFFF, 0x0000 } };
            byte[] image = FormatForMemory(p, samples);

            // The receive chain is built with the same parameters, so decoding the image must give
            // back every sample unchanged.
            var decoded = (ushort[][])new SamplesRx(new FramesRx(new LaneConverterRx(p, image))).FormatData();

            Assert.Equal(samples, decoded);
        }

        [Fact]
        public void FramesAndLanesRefuseDataThatDoesNotFillThem()
        {
            // 3 samples of one 16-bit DAC give 6 octets: not a whole number of 4-octet frames.
            var p = new Jesd204Params { M = 1, L = 1, F = 4, S = 1, N = 16, Np = 16 };
            var frames = new Frames(new LinearMapping(new TypeFormatter(p, new[] { new ushort[] { 1, 2, 3 } })));
            // The 6 octets fall 2 short of 8, the next multiple of F = 4, and the message names
            // that shortfall.
            Assert.Contains("padding of 2", Assert.Throws<System.ArgumentException>(() => frames.FormatData()).Message);

            // 3 frames cannot be shared by 2 lanes.
            var p2 = new Jesd204Params { M = 1, L = 2, F = 2, S = 1, N = 16, Np = 16 };
            var lanes = new Lanes(new Frames(new LinearMapping(new TypeFormatter(p2, new[] { new ushort[] { 1, 2, 3 } }))));
            // With F = 2 and one 16-bit converter, each sample is one frame, and 3 frames need 1
            // more to split evenly over 2 lanes.
            Assert.Contains("padding of 1", Assert.Throws<System.ArgumentException>(() => lanes.FormatData()).Message);

            // The vector's DAC count must be M.
            var mapping = new LinearMapping(new TypeFormatter(new Jesd204Params { M = 2 }, new[] { new ushort[] { 1, 2 } }));
            Assert.Throws<System.ArgumentException>(() => mapping.FormatData());
        }
    }
}
