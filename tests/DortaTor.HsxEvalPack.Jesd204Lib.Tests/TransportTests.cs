/*
 * Follows DAC samples through the JESD204 transmit steps. To16Bit or TypeConverter rounds values
 * to 16-bit samples, LinearMapping packs them into octets at Np bits, Frames groups octets into
 * F-octet frames, and Transport spreads them over L lanes. MemoryJesd204DataSourceTx then reads
 * the lanes back out block by block. Each test checks one step's bytes or the shapes it refuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.HsxEvalPack.Jesd204Lib.Tx;
using Xunit;

namespace DortaTor.HsxEvalPack.Jesd204Lib.Tests
{
    /// <summary>
    /// DAC samples through the transport layer (octets, F-octet frames, L lanes) and out of the
    /// lane data source, as the eval board prepares a vector for its memory.
    /// </summary>
    public class TransportTests
    {
        [Fact]
        public void SamplesAreMappedToLanesAndReadBackInBlocks()
        {
            var linkParams = new Jesd204LinkParams { L = 2, M = 2, F = 4 };
            // 0x1234, 0x5678 on converter 0 and 0x9ABC, 0xDEF0 on converter 1.
            double[][] dac = { new[] { 4660.4, 22136.0 }, new[] { 39612.0, 57072.0 } };

            // Both conversion paths must give the same samples; 4660.4 rounds to 4660.
            var samples = dac.To16Bit(t => (ushort)Math.Round(t)).ToArray();
            Assert.Equal(samples, new TypeConverter<double>(dac, linkParams, t => (ushort)Math.Round(t)).Execute());

            var lanes = samples.Transport(linkParams).ToArray();
            // Lane 0 holds the first sample of each converter in big-endian octets, and lane 1
            // holds the second.
            Assert.Equal(new byte[] { 0x12, 0x34, 0x9A, 0xBC }, lanes[0]);
            Assert.Equal(new byte[] { 0x56, 0x78, 0xDE, 0xF0 }, lanes[1]);

            var source = new MemoryJesd204DataSourceTx(new List<byte[][]> { lanes }) { LaneBlkSize = 2 };
            var buffer = new byte[source.TotalOctets];
            // The read returns all 8 octets, interleaved in 2-octet blocks: 12 34 from lane 0, 56
            // 78 from lane 1, then 9A BC and DE F0.
            Assert.Equal(8, source.Read(buffer, 0, 2));
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0x78, 0x9A, 0xBC, 0xDE, 0xF0 }, buffer);
            Assert.Throws<Exception>(() => source.Read(buffer, 0, 1));
        }

        [Fact]
        public void TwelveBitSamplesArePackedAsNibblesAndFramesMustBeWhole()
        {
            var linkParams = new Jesd204LinkParams { Np = 12 };
            // Each 12-bit sample is three nibbles with no padding between samples: ABC and DEF
            // become AB CD EF.
            var octets = new[] { new ushort[] { 0xABC, 0xDEF } }.LinearMapping(linkParams);
            Assert.Equal(new byte[] { 0xAB, 0xCD, 0xEF }, octets);

            // Three octets do not fill whole frames, so one octet of padding is reported as
            // needed.
            var e = Assert.Throws<ArgumentException>(() => octets.Frames(linkParams));
            Assert.Contains("Requires padding of 1 octets", e.Message);
        }

        [Fact]
        public void AnOddCountOfTwelveBitSamplesIsTruncatedToWholeOctets()
        {
            // 36 bits is 4.5 octets; the trailing half octet, the final nibble 3, is dropped.
            var octets = new[] { new ushort[] { 0xABC, 0xDEF, 0x123 } }.LinearMapping(new Jesd204LinkParams { Np = 12 });

            Assert.Equal(new byte[] { 0xAB, 0xCD, 0xEF, 0x12 }, octets);
        }

        [Fact]
        public void TheLaneBlockSizeCanGrowAgainAfterShrinking()
        {
            var source = new MemoryJesd204DataSourceTx(new List<byte[][]> { new[] { new byte[4], new byte[4] } });

            source.LaneBlkSize = 1;
            source.LaneBlkSize = 4;

            // After growing back to 4, two lanes of 4 octets give a record of 8 bytes.
            Assert.Equal(8, source.RecordByteLen);
        }

        [Fact]
        public void ShapesThatDoNotFitTheLinkAreRefused()
        {
            // With M = 2, a single converter array is refused.
            Assert.Throws<ArgumentException>(() => new[] { new ushort[] { 1 } }.LinearMapping(new Jesd204LinkParams { M = 2 }));

            var source = new MemoryJesd204DataSourceTx(new List<byte[][]> { new[] { new byte[4], new byte[4] } });
            // The source holds one link of two 4-octet lanes, so two links, a 5-octet block and a
            // zero read count are each refused.
            Assert.Throws<ArgumentException>(() => source.NumLinks = 2);
            Assert.Throws<ArgumentException>(() => source.LaneBlkSize = 5);
            Assert.Throws<ArgumentException>(() => source.Read(new byte[8], 0, 0));
        }
    }
}
