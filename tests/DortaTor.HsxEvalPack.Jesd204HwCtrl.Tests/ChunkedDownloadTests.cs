/*
 * Runs Jesd204TxVectorDownloadByChunks against a recording loader instead of hardware and checks
 * what it was asked to write. The loader keeps the start address and byte length from
 * DownloadVectorInit, and each chunk's per-channel samples from DownloadVector, in one list per
 * link. Channel joins one channel back across chunks so a test can compare it with the whole
 * input. Inputs come from DataGenerated sources, a NullVector, a legacy text file or raw chunkers,
 * and the last test checks the shapes and lengths the download refuses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DortaTor.HsxEvalPack.HsxEvalPackCommon;
using DortaTor.HsxEvalPack.Jesd204Lib;
using DortaTor.Vector.Common;
using DortaTor.Vector.Common.DataVectorExtension;
using DortaTor.Vector.Common.VectorChunker;
using DortaTor.VectorFile.Legacy;
using Xunit;

namespace DortaTor.HsxEvalPack.Jesd204HwCtrl.Tests
{
    /// <summary>
    /// A vector download split into chunks, as the eval board streams it to its JESD204 memory;
    /// the board's loader is replaced by one that keeps what it is sent.
    /// </summary>
    public class ChunkedDownloadTests
    {
        private class RecordingLoader : IJesd204ChunkableVectorLoader
        {
            /// <summary>
            /// M = 2 means each link carries two converters, so every download here supplies two
            /// vectors or channels per link.
            /// </summary>
            public uint PatternBitLenMultiple { get; set; } = 256;
            public uint NumLinks { get; set; } = 1;
            public IJesd204LinkParams LinkParams0 { get; set; } = new Jesd204LinkParams { M = 2 };
            public IJesd204LinkParams LinkParams1 { get; set; } = new Jesd204LinkParams { M = 2 };

            /// <summary>
            /// Public fields so the asserts can read what the download passed in.
            /// </summary>
            public uint StartAddress, ByteLength;
            public readonly List<ushort[][]> Link0 = new List<ushort[][]>(), Link1 = new List<ushort[][]>();

            public void DownloadVectorInit(uint startByteAddress, uint patternByteLen)
            {
                StartAddress = startByteAddress;
                ByteLength = patternByteLen;
            }

            /// <summary>
            /// Each chunk's channels are converted through sampleConvert and stored as one array
            /// per channel.
            /// </summary>
            public void DownloadVector<T>(IEnumerable<T[]> link0, Func<T, ushort> sampleConvert)
            {
                Link0.Add(link0.Select(c => c.Select(sampleConvert).ToArray()).ToArray());
            }

            public void DownloadVector<T>(IEnumerable<T[]> link0, IEnumerable<T[]> link1, Func<T, ushort> sampleConvert)
            {
                // Link 0 goes through the one-link overload, so the chunks of Link0 and Link1 stay
                // in step.
                DownloadVector(link0, sampleConvert);
                Link1.Add(link1.Select(c => c.Select(sampleConvert).ToArray()).ToArray());
            }

            /// <summary>Every chunk of one channel of a link, joined.</summary>
            public static ushort[] Channel(List<ushort[][]> link, int channel)
            {
                // For example, chunks of 16, 16 and 8 samples join into one 40-sample channel.
                return link.SelectMany(chunk => chunk[channel]).ToArray();
            }
        }

        private class Progress : IProgressReporter
        {
            public readonly List<int> Percents = new List<int>();
            public void ProgressStart(string msg) { }
            public void ReportProgress(int percentDone, string msg) { Percents.Add(percentDone); }
            public void ProgressEnd(string msg) { }
        }

        private static DataVectorX Vector(params double[] data)
        {
            var vector = new DataGenerated();
            // The handler returns the same array whenever the vector asks for data.
            vector.DataNeeded += () => data;
            return new DataVectorX(vector);
        }

        private static double[] Ramp(int length, int start = 0)
        {
            return Enumerable.Range(start, length).Select(i => (double)i).ToArray();
        }

        [Fact]
        public void RealVectorIsStreamedInChunksWithProgress()
        {
            var loader = new RecordingLoader();
            var progress = new Progress();
            // With 16 samples per chunk, 40 samples split into chunks of 16, 16 and 8.
            var download = new Jesd204TxVectorDownloadByChunks(loader) { TargetNumDacSamplesPerDacPerChunk = 16 };

            download.DownloadVector(0x1000, new IDataVector[] { Vector(Ramp(40)), new NullVector() }, false, progress, 0, 1.0);

            Assert.Equal(0x1000u, loader.StartAddress);
            // 40 samples times 2 converters times 2 bytes per 16-bit sample is 160 bytes.
            Assert.Equal(40u * 2 * 2, loader.ByteLength);
            Assert.Equal(new[] { 16, 16, 8 }, loader.Link0.Select(chunk => chunk[0].Length));
            Assert.Equal(Ramp(40).Select(t => (ushort)t), RecordingLoader.Channel(loader.Link0, 0));
            Assert.Equal(new ushort[40], RecordingLoader.Channel(loader.Link0, 1));
            // 0 before the first chunk, then 1/3, 2/3 and 3/3 of the chunks as whole percents,
            // truncated to 33, 66 and 100.
            Assert.Equal(new[] { 0, 33, 66, 100 }, progress.Percents);
        }

        [Fact]
        public void ComplexVectorsOfTwoLinksAreSplitIntoInPhaseAndQuadrature()
        {
            var inPhase = new DataGenerated { DisplayIndex = 1, SubIndex = "I" };
            inPhase.DataNeeded += () => Ramp(8);
            var quadrature = new DataGenerated { DisplayIndex = 1, SubIndex = "Q" };
            quadrature.DataNeeded += () => Ramp(8, 100);
            // A text file holds the in-phase half first and the quadrature half after it.
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, Ramp(16, 200).Select(d => d.ToString()));
            try
            {
                var loader = new RecordingLoader { NumLinks = 2 };
                var vectors = new IDataVector[] { new DataVectorX(new List<IDataVector> { inPhase, quadrature }), new DataVectorX(new LegacyTxtFile(path)) };

                // true selects complex handling, and a null progress reporter is accepted.
                new Jesd204TxVectorDownloadByChunks(loader).DownloadVector(0, vectors, true, null, 0, 1.0);

                Assert.Equal(Ramp(8).Select(t => (ushort)t), RecordingLoader.Channel(loader.Link0, 0));
                Assert.Equal(Ramp(8, 100).Select(t => (ushort)t), RecordingLoader.Channel(loader.Link0, 1));
                // The first eight lines of the file (200 to 207) become channel 0 and the last
                // eight (208 to 215) become channel 1.
                Assert.Equal(Ramp(8, 200).Select(t => (ushort)t), RecordingLoader.Channel(loader.Link1, 0));
                Assert.Equal(Ramp(8, 208).Select(t => (ushort)t), RecordingLoader.Channel(loader.Link1, 1));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void DownloadsThatDoNotFitTheLinkAreRefused()
        {
            var loader = new RecordingLoader();
            var download = new Jesd204TxVectorDownloadByChunks(loader);

            // The numbers fit the loader's 256-bit multiple: 36 samples on two converters at 16
            // bits is 1152 bits, not a multiple of 256, while the next multiple, 1280 bits, is the
            // 40 samples the message proposes.
            var e = Assert.Throws<Exception>(() => download.DownloadVector(0, new IDataVector[] { Vector(Ramp(36)), Vector(Ramp(36)) }, false, null, 0, 1.0));
            Assert.Contains("Consider a vector length of 40", e.Message);

            // Only one chunker is given for a link whose M is 2.
            Assert.Throws<Exception>(() => download.DownloadVector(0, new List<IVectorChunker[]> { new IVectorChunker[] { new DataChunker(Ramp(8)) } }, null, 0, 1.0));

            loader.NumLinks = 2;
            // Two links are configured but only one chunker array is given.
            Assert.Throws<Exception>(() => download.DownloadVector(0, new List<IVectorChunker[]> { new IVectorChunker[2] }, null, 0, 1.0));
        }
    }
}
