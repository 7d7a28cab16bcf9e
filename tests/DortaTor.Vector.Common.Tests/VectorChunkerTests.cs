/*
 * Checks DataChunker and FileChunker. Init sets the chunk size and, optionally, a longer total
 * length. GetChunk then hands out successive chunks until that length is used up, and any further
 * call throws.
 */
using System;
using System.IO;
using DortaTor.Vector.Common.VectorChunker;
using Xunit;

namespace DortaTor.Vector.Common.Tests
{
    public class VectorChunkerTests
    {
        [Fact]
        public void DataChunkerSplitsThenPadsToTheExtendedLength()
        {
            var chunker = new DataChunker(new double[] { 1, 2, 3, 4, 5, 6 }) { PadValue = -1 };
            // With 6 samples, a chunk size of 4 and an extended length of 10, the chunks hold 4, 4
            // and 2 samples, and samples 7 to 10 take PadValue.
            chunker.Init(4, 10);

            Assert.Equal(new double[] { 1, 2, 3, 4 }, chunker.GetChunk());
            Assert.Equal(new double[] { 5, 6, -1, -1 }, chunker.GetChunk());
            Assert.Equal(new double[] { -1, -1 }, chunker.GetChunk());
            Assert.Equal(10, chunker.NumSamplesRead);
            Assert.Throws<InvalidOperationException>(() => chunker.GetChunk());
        }

        [Fact]
        public void FileChunkerReadsTheLinesOfAVectorFileWithTheSampleModifier()
        {
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(path, new[] { "10", "20", "30" });
                var chunker = new FileChunker(path) { SampleModifier = (index, sample) => sample + index };
                chunker.Init(2);

                Assert.Equal(3, chunker.NumSamples);
                Assert.Equal(new double[] { 10, 21 }, chunker.GetChunk());
                Assert.Equal(new double[] { 32 }, chunker.GetChunk());
                chunker.Close();
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ChunkerRefusesUseBeforeInitAndAShorterExtension()
        {
            var chunker = new DataChunker(new[] { "1", "2", "3" });

            Assert.Throws<InvalidOperationException>(() => chunker.GetChunk());
            // An extended length of 2 is shorter than the three samples, so Init rejects it.
            Assert.Throws<ArgumentException>(() => chunker.Init(2, 2));
        }
    }
}
