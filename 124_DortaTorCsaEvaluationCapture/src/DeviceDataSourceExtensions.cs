using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Capture
{
    public static class DeviceDataSourceExtensions
    {
        /// <summary>
        /// Calculates the expected total number of sample bytes.
        /// </summary>
        /// <param name="sources">The sources.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        public static long CalcTotalSampleBytes(this IEnumerable<DeviceDataSource> sources)
        {
            sources.AssertNotNull(nameof(sources));
            // Products are formed in long so large sample counts do not overflow int; e.g. 2 bytes
            // x 100,000,000 samples x 2 (complex) = 400,000,000. An empty source list gives 0.
            return sources.Aggregate(0L,
                                     (count, ch) => ch.ActiveCaptureSettings.IsComplex
                                                        ? (ch.ActiveCaptureSettings.BytesPerSample * 2L
                                                           * (long)ch.ActiveCaptureSettings.SampleCount) + count
                                                        : (ch.ActiveCaptureSettings.BytesPerSample
                                                           * (long)ch.ActiveCaptureSettings.SampleCount) + count);
        }


        /// <summary>
        /// Calculates the expected total number of sample bytes.
        /// </summary>
        /// <param name="sources">The sources.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        public static long CalcTotalSampleBytes(this IEnumerable<IDataMetaInformation> sources)
        {
            sources.AssertNotNull(nameof(sources));
            return sources.Aggregate(0L,
                                     (count, info) => info.IsComplex
                                                          ? (info.BytesPerSample * 2L * (long)info.SampleCount) + count
                                                          : (info.BytesPerSample * (long)info.SampleCount) + count);
        }

        /// <summary>
        /// Aggregates the sum of the memory space (in bytes) needed per sequence during capture and data processing.
        /// </summary>
        /// <param name="sources">The sources.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        public static int AggregateBytesPerSequence(this IEnumerable<DeviceDataSource> sources)
        {
            sources.AssertNotNull(nameof(sources));
            // Sums in int, unlike the totals above; e.g. one complex 2-byte source and one real
            // 4-byte source give 2x2 + 4 = 8.
            return sources.Aggregate(0,
                                     (count, ch) => ch.ActiveCaptureSettings.IsComplex
                                                        ? (ch.ActiveCaptureSettings.BytesPerSample * 2) + count
                                                        : ch.ActiveCaptureSettings.BytesPerSample + count);
        }

        /// <summary>
        /// Aggregates the sum of the memory space (in bytes) needed per sequence during capture and data processing.
        /// </summary>
        /// <param name="sources">The sources.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        public static int AggregateBytesPerSequence(this IEnumerable<IDataMetaInformation> sources)
        {
            sources.AssertNotNull(nameof(sources));
            return sources.Aggregate(0,
                                     (count, info) => info.IsComplex
                                                          ? (info.BytesPerSample * 2) + count
                                                          : (info.BytesPerSample) + count);
        }

        /// <summary>
        /// Calculates the expected total number of sample bytes. Assumes  Homogeneous Samples (same bytes per sample)
        /// </summary>
        /// <param name="sources">The sources.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        public static long HSCalcTotalSampleBytes(this IEnumerable<DeviceDataSource> sources)
        {
            sources.AssertNotNull(nameof(sources));
            return GetTotalBytes(sources.Select(s => new Tuple<int, long, bool>(s.ActiveCaptureSettings.BytesPerSample, (long)s.ActiveCaptureSettings.SampleCount, s.ActiveCaptureSettings.IsComplex)));
        }

        /// <summary>
        /// Calculates the expected total number of sample bytes. Assumes  Homogeneous Samples (same bytes per sample)
        /// </summary>
        /// <param name="sources">The sources.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        public static long HSCalcTotalSampleBytes(this IEnumerable<IDataMetaInformation> sources)
        {
            sources.AssertNotNull(nameof(sources));
            return GetTotalBytes(sources.Select(s => new Tuple<int, long, bool>(s.BytesPerSample, (long)s.SampleCount, s.IsComplex)));
        }


        public static int HSAggregateBytesPerSequence(this IEnumerable<IDataMetaInformation> sources)
        {
            sources.AssertNotNull(nameof(sources));
            // Enumerates sources twice (Count, then the loop), so it expects a sequence that can
            // be re-enumerated.
            return HSAggregateBytesPerSequence(sources, sources.Count());
        }

        /// <summary>
        /// Aggregates the sum of the memory space (in bytes) needed per sequence during capture and data processing. Assumes  Homogeneous Samples (same bytes per sample)
        /// </summary>
        /// <param name="sources">The sources.</param>
        /// <param name="numberOfSources">The number of sources.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        public static int HSAggregateBytesPerSequence(this IEnumerable<IDataMetaInformation> sources, int numberOfSources)
        {
            sources.AssertNotNull(nameof(sources));
            // Sizes every source as the largest one; e.g. sources needing 2, 4 and 8 bytes with
            // numberOfSources 3 give 8 x 3 = 24.
            int mostBytes = 0;
     
            foreach (IDataMetaInformation info in sources)
            {
                int bytesNeeded = info.IsComplex
                                      ? info.BytesPerSample * 2
                                      : info.BytesPerSample;

                mostBytes = bytesNeeded > mostBytes
                    ? bytesNeeded
                    : mostBytes;
            }

            // numberOfSources is the caller's count and is not checked against how many items were
            // enumerated.
            return mostBytes * numberOfSources;
        }

        /// <summary>
        /// Gets the total bytes.
        /// </summary>
        /// <param name="bytesPerSampleSampleCountandIsComplex">The bytes per sample, sample count and IsComplex</param>
        /// <returns></returns>
        private static long GetTotalBytes(IEnumerable<Tuple<int, long, bool>> bytesPerSampleSampleCountandIsComplex)
        {
            // Same worst-case rule as HSAggregateBytesPerSequence, but over total bytes: e.g.
            // sources of 1000 and 3000 bytes give 3000 x 2 = 6000.
            long mostBytes = 0;
            int numberOfSources = 0;

            foreach (Tuple<int, long, bool> sampleData in bytesPerSampleSampleCountandIsComplex)
            {
                // int x long promotes to long, so the product does not overflow int.
                long bytesNeeded = sampleData.Item1 * sampleData.Item2; //bytes per sample * sample count
                if (sampleData.Item3)
                {
                    bytesNeeded *= 2;
                }

                mostBytes = bytesNeeded > mostBytes
                    ? bytesNeeded
                    : mostBytes;
                numberOfSources++;
            }

            return mostBytes * numberOfSources;
        }
    }
}
