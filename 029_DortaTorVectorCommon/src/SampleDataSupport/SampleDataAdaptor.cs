/*
 * Presents a ComplexDataVectorPair as ISampleData. The constructor builds DataMetaInformation from
 * the in-phase vector's count, resolution, number format, display index and sample rate. It wraps
 * that vector in lazy sample readers, and for complex pairs it interleaves in-phase and quadrature
 * values. The readers are kept in a list, so they are disposed before a rebuild and on Dispose.
 * SampleDataUpdated is raised after Samples is replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Vector.Common;

namespace DortaTor.Vector.Common.SampleDataSupport
{
    public class SampleDataAdaptor : IDisposable
    {
        /// <summary>
        /// With this prefix, a vector whose DisplayIndex is 3 gets the SourcePath
        /// "VectorGenerator.3".
        /// </summary>
        public static readonly string DefaultSourcePathPrefix = "VectorGenerator";
        private readonly string sourcePathPrefix;
        private bool isDisposed;
        /// <summary>
        /// Lazy readers that back the current Samples; this adaptor disposes them.
        /// </summary>
        private List<IDisposable> iterators = new List<IDisposable>();

        public SampleDataAdaptor(ComplexDataVectorPair dataVectorPair)
            : this(dataVectorPair, DefaultSourcePathPrefix)
        {
        }

        public SampleDataAdaptor(ComplexDataVectorPair dataVectorPair, string sourcePathPrefix)
        {
            // Both arguments are checked before they are stored, and the samples are built at
            // once, so Samples is set when construction returns.
            dataVectorPair.AssertNotNull(nameof(dataVectorPair));
            sourcePathPrefix.AssertNotNullOrEmpty(nameof(sourcePathPrefix));

            DataVectorPair = dataVectorPair;
            this.sourcePathPrefix = sourcePathPrefix;

            RebuildSamples();
        }

        public event EventHandler SampleDataUpdated;

        public ComplexDataVectorPair DataVectorPair { get; private set; }

        public ISampleData Samples { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed) return;

            // A second call returns at once. If an iterator throws while being disposed, the
            // finally block still clears every reference and sets the disposed flag.
            try
            {
                if (this.iterators != null)
                {
                    this.iterators.ForEach(it => it.Dispose());
                    this.iterators.Clear();
                }
            }
            finally
            {
                this.iterators = null;
                Samples = null;
                DataVectorPair = null;
                isDisposed = true;
            }
        }

        /// <summary>
        /// Unsigned maps to OffsetBinary, TwosCompliment to TwosComplement, and anything else to
        /// UnknownFormat.
        /// </summary>
        private static BinaryNumberFormat GetFormat(DataVectorNumberFormat numberFormat)
        {
            switch (numberFormat)
            {
                case DataVectorNumberFormat.Unsigned: return BinaryNumberFormat.OffsetBinary;
                case DataVectorNumberFormat.TwosCompliment: return BinaryNumberFormat.TwosComplement;
                default: return BinaryNumberFormat.UnknownFormat;
            }
        }

        /// <summary>
        /// Unsigned codes are divided by 2^resolution, and the signed and offset formats by
        /// 2^(resolution-1), so 12-bit two's complement gives 1/2048. Other formats keep a scale of
        /// 1.0.
        /// </summary>
        private static double GetScale(BinaryNumberFormat numberFormat, int resolution)
        {
            switch (numberFormat)
            {
                case BinaryNumberFormat.Unsigned: return 1.0 / Math.Pow(2, resolution);
                case BinaryNumberFormat.SignMagnitude:
                case BinaryNumberFormat.Signed:
                case BinaryNumberFormat.TwosComplement:
                case BinaryNumberFormat.OffsetBinary:
                case BinaryNumberFormat.ExcessN: return 1.0 / Math.Pow(2, resolution - 1);
                default: return 1.0;
            }
        }

        /// <summary>
        /// Yields I0, Q0, I1, Q1 and so on, and stops as soon as either sequence ends. Both
        /// enumerators are disposed when enumeration ends or is abandoned.
        /// </summary>
        private static IEnumerable<double> Interleave(IEnumerable<double> inPhase, IEnumerable<double> quad)
        {
            using (var pIt = inPhase.GetEnumerator())
            using (var qIt = quad.GetEnumerator())
            {
                while (pIt.MoveNext() && qIt.MoveNext())
                {
                    yield return pIt.Current;
                    yield return qIt.Current;
                }
            }
        }

        private void RebuildSamples()
        {
            Samples = DoRebuildSamples(DataVectorPair.InPhase, DataVectorPair.Quadrature, DataVectorPair.IsComplex);

            SampleDataUpdated?.Invoke(this, new EventArgs());
        }

        private ISampleData DoRebuildSamples(IDataVector inPhase, IDataVector quad, bool isComplex)
        {
            // The earlier readers are disposed first, so the list holds only the readers for the
            // new Samples.
            this.iterators.ForEach(it => it.Dispose());
            this.iterators.Clear();

            // Count, resolution, format and rate come only from the in-phase vector, even for
            // complex pairs.
            var count = inPhase.Count();

            var format = GetFormat(inPhase.NumberFormat);

            // BytesPerSample rounds bits up to whole bytes, so 12 bits gives 2 and 17 bits gives
            // 3.
            var meta = new DataMetaInformation
            {
                IsComplex = isComplex,
                Resolution = inPhase.Resolution,
                Format = format,
                BytesPerSample = (int)Math.Ceiling(inPhase.Resolution / 8.0),
                SourceId = inPhase.DisplayIndex,
                SourcePathType = SourcePathType.FileName,
                Tag = string.Empty,
                SourcePath = string.Format("{0}.{1}", this.sourcePathPrefix, inPhase.DisplayIndex),
                SampleCount = count,
                DisplayScale = GetScale(format, inPhase.Resolution),
                DisplayOffset = 0.0
            };

            ISampleData resultingSampleData = null;

            // A NaN sample rate is passed on as -1.
            var rate = double.IsNaN(inPhase.SampleRate) ? (decimal)-1.0 : (decimal)inPhase.SampleRate;

            if (!isComplex)
            {
                var samples = new LazyDataVectorSamples(inPhase, count);
                this.iterators.Add(samples);

                resultingSampleData = new SampleData(meta, samples, count, rate);
            }
            else
            {
                var inPhaseSamples = new LazyDataVectorSamples(inPhase, count);
                var quadratureSamples = new LazyDataVectorSamples(quad, count);
                this.iterators.Add(inPhaseSamples);
                this.iterators.Add(quadratureSamples);

                // The count passed here is the in-phase count of pairs, while the interleaved
                // sequence yields two values per pair.
                resultingSampleData = new ComplexSampleData(meta, Interleave(inPhaseSamples, quadratureSamples), count, rate, true);
            }

            return resultingSampleData;
        }
    }
}
