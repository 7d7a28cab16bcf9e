using System;
using System.Collections.Generic;
using System.Linq;

using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Numerics;
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Data
{
    /// <summary>
    /// This class represents a series of complex or real data samples
    /// in a manner that allows clients to identify, manipuate, spawn, and
    /// use the data in computations for harmonics analysis.
    /// </summary>
    public class ComplexSampleData : SampleData, IComplexSampleData
    {
        // Note: A flag is required here because complex data can still be complex
        // when you clone, slice, or append EMPTY data, even though the sample count
        // is 0.
        private readonly bool isComplex;

        /// <summary>
        /// Initializes a ComplexSampleData object.
        /// </summary>
        public ComplexSampleData()
            : this(new DataMetaInformation(), new double[0], 0)
        {
        }

        /// <summary>
        /// Initializes a ComplexSamplData object.
        /// </summary>
        public ComplexSampleData(IDataMetaInformation info, double[] samples, decimal sampleFrequencyHz)
            : this(info, new SegmentedArrayWrapper<double>(samples), sampleFrequencyHz, isComplex: true)
        {
        }

        /// <summary>
        /// Initializes a ComplexSamplData object.
        /// </summary>
        public ComplexSampleData(IDataMetaInformation info, ISegmentedArray<double> samples, decimal sampleFrequencyHz)
            : this(info, samples, sampleFrequencyHz, isComplex: true)
        {
        }

        /// <summary>
        /// Initializes a ComplexSamplData object.
        /// </summary>
        public ComplexSampleData(IDataMetaInformation info, double[] samples, decimal sampleFrequencyHz, bool isComplex)
            : this(info, new SegmentedArrayWrapper<double>(samples), sampleFrequencyHz, isComplex)
        {
        }

        /// <summary>
        /// Initializes a ComplexSamplData object.
        /// </summary>
        public ComplexSampleData(IDataMetaInformation info, ISegmentedArray<double> samples, decimal sampleFrequencyHz, bool isComplex)
            : base(info, samples, sampleFrequencyHz)
        {
            // The flag is kept apart from the sample count because empty data still has to
            // remember whether it is complex when it is cloned, sliced or appended.
            this.isComplex = isComplex;
            CurrentInfo["IsComplex"] = isComplex;

            // This must run after isComplex is set, because SampleCount halves the base count only
            // when the data is complex.
            CurrentInfo.SampleCount = SampleCount;
        }

        /// <summary>
        /// Initializes a ComplexSamplData object.
        /// </summary>
        public ComplexSampleData(IDataMetaInformation info, IEnumerable<double> samples, int sampleCount, decimal sampleFrequencyHz, bool isComplex)
            : base(info, samples, isComplex ? sampleCount * 2 : sampleCount, sampleFrequencyHz)
        {
            this.isComplex = isComplex;
            CurrentInfo["IsComplex"] = isComplex;

            CurrentInfo.SampleCount = SampleCount;
        }

        /// <summary>
        /// Gets the I samples.
        /// </summary>
        public IXyData<double, double> ISamples => new ReadOnlySampleData(this);

        /// <summary>
        /// Gets the Q samples.
        /// </summary>
        public IXyData<double, double> QSamples
        {
            get
            {
                if (IsComplex)
                {
                    var samples = GetQSamples(base.YData);
                    return new ReadOnlySampleData(new SampleData(new DataMetaInformation(CurrentInfo), samples, SampleCount, SampleFrequencyHz));
                }
                throw new NotSupportedException("Data is not complex, no Q Samples are available.");
            }
        }

        /// <summary>
        /// Gets the complex samples.
        /// </summary>
        public IEnumerable<double> ComplexSamples
        {
            get
            {
                if (IsComplex)
                {
                    return base.YData;
                }
                throw new NotSupportedException("Data is not complex, no Q Samples are available.");
            }
        }

        IEnumerable<ComplexDataPoint> IXyData<double, ComplexDataPoint>.YData
        {
            get
            {
                if (IsComplex)
                {
                    return Enumerable.Range(0, SampleCount).Select(i => new ComplexDataPoint(this[i, ComplexSample.InPhase], this[i, ComplexSample.Quadrature]));
                }
                return Enumerable.Range(0, SampleCount).Select(i => new ComplexDataPoint(this[i, ComplexSample.InPhase], 0));
            }
        }

        /// <summary>
        /// Returns the number of samples in the data set.
        /// </summary>
        public override int SampleCount
        {
            get
            {
                if (IsComplex)
                {
                    // The base count is the number of stored doubles, and each complex sample
                    // takes two of them. An odd stored count rounds down, for example 7 doubles
                    // give 3 samples.
                    return base.SampleCount / 2;
                }
                return base.SampleCount;
            }
        }

        /// <summary>
        /// Safely retrieves the wrapped data backing this SampleData instance.
        /// </summary>
        public override IEnumerable<double> YData
        {
            get
            {
                if (IsComplex)
                {
                    return GetISamples(base.YData);
                }
                return base.YData;
            }
        }

        /// <summary>
        /// Flag indicating whether or not this instance contains complex samples.
        /// </summary>
        public override bool IsComplex => isComplex;

        /// <summary>
        /// Returns a boolean that indicates whether this collection is mutable.
        /// </summary>
        public override bool IsReadOnly => false;

        /// <summary>
        /// Indexes this complex data by a given complex sample type.
        /// </summary>
        public double this[int index, ComplexSample valueType] => GetData(index, valueType);

        /// <summary>
        /// Gets the data.
        /// </summary>
        public double GetData(int index, ComplexSample valueType)
        {
            if (valueType.Equals(ComplexSample.InPhase))
            {
                return IsComplex ? base.GetData(index * 2) : base.GetData(index);
            }
            else
            {
                return base.GetData((index * 2) + 1);
            }
        }

        /// <summary>
        /// Gets the complex range.
        /// </summary>
        public IComplexSampleData GetComplexRange(int startIndex, int lastIndex)
        {
            return (IComplexSampleData)GetRange(startIndex, lastIndex);
        }

        /// <summary>
        /// Copies a subset of the data to a specified destination array.
        /// </summary>
        public void CopyTo(int sourceIndex, double[] destinationArray, int destinationIndex, int length, ComplexSample valueType)
        {
            if (IsComplex)
            {
                sourceIndex.AssertGreaterThanOrEqualTo(0, nameof(sourceIndex));
                destinationArray.AssertNotNull(nameof(destinationArray));
                destinationIndex.AssertGreaterThanOrEqualTo(0, nameof(destinationIndex));
                length.AssertGreaterThanOrEqualTo(0, nameof(length));
                // The bounds here are in samples, not stored doubles, and they are checked before
                // copying so that an invalid request writes nothing.
                if (length > SampleCount - sourceIndex)
                {
                    throw new ArgumentException("The length must be less than or equal to the number of elements from sourceIndex to SampleCount");
                }
                if (length > destinationArray.Length - destinationIndex)
                {
                    throw new ArgumentException("The length must be less than or equal to the number of elements from destinationIndex to the end of destinationArray");
                }

                var samples = valueType == ComplexSample.InPhase ? GetISamples(base.YData) : GetQSamples(base.YData);

                foreach (var value in samples.Skip(sourceIndex).Take(length))
                {
                    destinationArray[destinationIndex++] = value;
                }
            }
            else
            {
                if (valueType == ComplexSample.Quadrature)
                {
                    throw new NotSupportedException("Data is not complex, no Q Samples are available.");
                }
                base.CopyTo(sourceIndex, destinationArray, destinationIndex, length);
            }
        }

        /// <summary>
        /// Copy interleaved data (useful for inverse FFT purposes where you need to separate I, Q as I_0, Q_0, I_1, Q_1, etc.
        /// </summary>
        public void CopyToInterleaved(int sourceIndex, double[] destinationArray, int destinationIndex, int length)
        {
            if (IsComplex)
            {
                // Indices and length here are passed straight to the base, so they count stored
                // doubles rather than samples. Two doubles are copied per sample.
                base.CopyTo(sourceIndex, destinationArray, destinationIndex, length);
            }
            else
            {
                throw new NotSupportedException("Data is not complex, no Q Samples are available.");
            }
        }

        /// <summary>
        /// Converts the given sample type into the specified units.  It does not
        /// update the internal list of units.
        /// </summary>
        public void ApplyConversion(IDataMetaInformation convertToInfo, SampleConverter converter, ComplexSample valueType)
        {
            ExceptionHelpers.AssertParameterNotNull(convertToInfo, nameof(convertToInfo));
            ExceptionHelpers.AssertParameterNotNull(converter, nameof(converter));
            ExceptionHelpers.AssertParameterNotNull(valueType, nameof(valueType));

            if (IsComplex)
            {
                // The caller's converter sees only the selected component as a separate sequence.
                // Its output is then woven back into the interleaved stream, leaving the other
                // component as it was.
                var internalConverter =
                    new SampleConverter((interleaved, fromInfo, toInfo) =>
                    {
                        var converted =
                            converter(
                                valueType == ComplexSample.InPhase ? GetISamples(base.YData) : GetQSamples(base.YData),
                                fromInfo,
                                toInfo);
                        return UpdateInterleavedSamples(valueType, interleaved, converted);
                    });
                base.ApplyConversion(convertToInfo, internalConverter);
            }
            else
            {
                if (valueType == ComplexSample.Quadrature)
                {
                    throw new NotSupportedException("Data must be complex in order to perform conversions on Q Samples.");
                }
                base.ApplyConversion(convertToInfo, converter);
            }
        }

        /// <summary>
        /// Converts the given sample type into the specified units lazily.  It does not
        /// update the internal list of units.
        /// </summary>
        public void ApplyLazyConversion(IDataMetaInformation convertToInfo, SampleConverter converter, ComplexSample valueType)
        {
            ExceptionHelpers.AssertParameterNotNull(convertToInfo, nameof(convertToInfo));
            ExceptionHelpers.AssertParameterNotNull(converter, nameof(converter));
            ExceptionHelpers.AssertParameterNotNull(valueType, nameof(valueType));

            if (IsComplex)
            {
                // Same wrapping as ApplyConversion, but the conversion is handed to the base lazy
                // path, so the converter runs whenever the base evaluates it.
                var internalConverter =
                    new SampleConverter((interleaved, fromInfo, toInfo) =>
                    {
                        var converted =
                            converter(
                                valueType == ComplexSample.InPhase ? GetISamples(base.YData) : GetQSamples(base.YData),
                                fromInfo,
                                toInfo);
                        return UpdateInterleavedSamples(valueType, interleaved, converted);
                    });
                base.ApplyLazyConversion(convertToInfo, internalConverter);
            }
            else
            {
                if (valueType == ComplexSample.Quadrature)
                {
                    throw new NotSupportedException("Data must be complex in order to perform conversions on Q Samples.");
                }
                base.ApplyLazyConversion(convertToInfo, converter);
            }
        }

        /// <summary>
        /// Converts the complex samples.
        /// </summary>
        public void ApplyComplexConversion(IDataMetaInformation convertToInfo, SampleConverter converter)
        {
            ExceptionHelpers.AssertParameterNotNull(convertToInfo, nameof(convertToInfo));
            ExceptionHelpers.AssertParameterNotNull(converter, nameof(converter));

            if (!IsComplex)
            {
                throw new NotSupportedException("Data must be complex in order to perform complex conversions.");
            }
            // Here the converter receives and must return the full interleaved I/Q sequence.
            base.ApplyConversion(convertToInfo, converter);
        }

        /// <summary>
        /// Lazily applies a conversion to the complex data.
        /// </summary>
        public void ApplyLazyComplexConversion(IDataMetaInformation convertToInfo, SampleConverter converter)
        {
            ExceptionHelpers.AssertParameterNotNull(convertToInfo, nameof(convertToInfo));
            ExceptionHelpers.AssertParameterNotNull(converter, nameof(converter));

            if (!IsComplex)
            {
                throw new NotSupportedException("Data must be complex in order to perform complex conversions.");
            }
            base.ApplyLazyConversion(convertToInfo, converter);
        }

        /// <summary>
        /// Gets the sample at the given index; for complex data this is the I sample.
        /// </summary>
        public override double GetData(int index)
        {
            return IsComplex ? base.GetData(index * 2) : base.GetData(index);
        }

        /// <summary>
        /// Gets a range from this set of data.
        /// </summary>
        public override ISampleData GetRange(int startIndex, int lastIndex)
        {
            startIndex.AssertGreaterThanOrEqualTo(0, "start");
            lastIndex.AssertGreaterThanOrEqualTo(0, "end");
            lastIndex.AssertGreaterThanOrEqualTo(startIndex, "end");

            // Maps sample indices to the interleaved positions, ending at the Q value of the last
            // sample. For example samples 2 to 4 map to doubles 4 to 9.
            return IsComplex ? base.GetRange(startIndex * 2, lastIndex * 2 + 1) : base.GetRange(startIndex, lastIndex);
        }

        /// <summary>
        /// Copies a subset of the data to a specified destination array.
        /// However, the same increment is used for sourceIndex and destinationIndex.
        /// </summary>
        public override void CopyTo(int sourceIndex, double[] destinationArray, int destinationIndex, int length)
        {
            if (IsComplex)
            {
                sourceIndex.AssertGreaterThanOrEqualTo(0, nameof(sourceIndex));
                destinationArray.AssertNotNull(nameof(destinationArray));
                destinationIndex.AssertGreaterThanOrEqualTo(0, nameof(destinationIndex));
                length.AssertGreaterThanOrEqualTo(0, nameof(length));
                if (length > SampleCount - sourceIndex)
                {
                    throw new ArgumentException("The length must be less than or equal to the number of elements from sourceIndex to SampleCount");
                }
                if (length > destinationArray.Length - destinationIndex)
                {
                    throw new ArgumentException("The length must be less than or equal to the number of elements from destinationIndex to the end of destinationArray");
                }

                var samples = GetISamples(base.YData);

                foreach (var value in samples.Skip(sourceIndex).Take(length))
                {
                    destinationArray[destinationIndex++] = value;
                }
            }
            else
            {
                base.CopyTo(sourceIndex, destinationArray, destinationIndex, length);
            }
        }

        /// <summary>
        /// Converts the sample and data points into the specified units.  It does not
        /// update the internal list of units.
        /// </summary>
        public override void ApplyConversion(IDataMetaInformation convertToInfo, SampleConverter converter)
        {
            ExceptionHelpers.AssertParameterNotNull(convertToInfo, nameof(convertToInfo));
            ExceptionHelpers.AssertParameterNotNull(converter, nameof(converter));

            if (!IsMutable)
            {
                throw new InvalidOperationException("Data cannot be modified, this ComplexSampleData is immutable!");
            }

            if (IsComplex)
            {
                ApplyConversion(convertToInfo, converter, ComplexSample.InPhase);
            }
            else
            {
                base.ApplyConversion(convertToInfo, converter);
            }
        }

        /// <summary>
        /// Converts the sample and data points into the specified units lazily.  It does not
        /// update the internal list of units.
        /// </summary>
        public override void ApplyLazyConversion(IDataMetaInformation convertToInfo, SampleConverter converter)
        {
            ExceptionHelpers.AssertParameterNotNull(convertToInfo, nameof(convertToInfo));
            ExceptionHelpers.AssertParameterNotNull(converter, nameof(converter));

            if (!IsMutable)
            {
                throw new InvalidOperationException("Data cannot be modified, this ComplexSampleData is immutable!");
            }

            if (IsComplex)
            {
                var internalConverter =
                    new SampleConverter((interleaved, fromInfo, toInfo) =>
                    {
                        var converted = converter(GetISamples(base.YData), fromInfo, toInfo);
                        return UpdateInterleavedSamples(ComplexSample.InPhase, interleaved, converted);
                    });
                base.ApplyLazyConversion(convertToInfo, internalConverter);
            }
            else
            {
                base.ApplyLazyConversion(convertToInfo, converter);
            }
        }

        /// <summary>
        /// Trims a given number of elements from the start.
        /// </summary>
        public override void TrimStart(int count)
        {
            // The count is checked in samples before doubling, so at most all samples can be
            // trimmed.
            ExceptionHelpers.AssertParameterInRange(count, 0, SampleCount, nameof(count));

            if (IsComplex)
            {
                // Two stored doubles are removed per complex sample so that I/Q pairs stay
                // aligned.
                base.TrimStart(count * 2);
            }
            else
            {
                base.TrimStart(count);
            }
        }

        /// <summary>
        /// Trims a given number of elements from the end.
        /// </summary>
        public override void TrimEnd(int count)
        {
            ExceptionHelpers.AssertParameterInRange(count, 0, SampleCount, nameof(count));

            if (IsComplex)
            {
                base.TrimEnd(count * 2);
            }
            else
            {
                base.TrimEnd(count);
            }
        }

        /// <summary>
        /// Is another ISampleData instance appendable to this instance
        /// </summary>
        public override bool IsAppendable(ISampleData other)
        {
            return
                base.IsAppendable(other) &&
                (!IsComplex || other is IComplexSampleData);
        }

        /// <summary>
        /// Appends the specified data. to the current instance.
        /// </summary>
        public override void AppendToSelf(ISampleData other)
        {
            other.AssertNotNull(nameof(other));

            if (!IsMutable)
            {
                throw new InvalidOperationException("Data cannot be modified, this ComplexSampleData is immutable!");
            }

            if (IsComplex)
            {
                // Empty input returns before the appendability check and raises no change event,
                // even when the other data is not complex.
                if (other.SampleCount == 0) { return; }

                if (!IsAppendable(other))
                {
                    throw new ArgumentException("The data cannot be appended!", nameof(other));
                }

                var otherComplex = (IComplexSampleData)other;
                // The event arguments are built before DoAppend, so they hold the sample count
                // from before the append.
                var args = new SampleDataAppendEventArgs(SampleCount, otherComplex.SampleCount);
                // Mutable sources are first copied into a snapshot array, so the appended values
                // do not depend on later changes to them. Immutable sources are read directly from
                // their interleaved sequence.
                if (other.IsMutable)
                {
                    var otherInterleaved = ArrayExtensions.AllocateLargeArray<double>(otherComplex.SampleCount * 2);
                    otherComplex.CopyToInterleaved(0, otherInterleaved, 0, otherComplex.SampleCount * 2);
                    DoAppend(otherInterleaved, otherInterleaved.Length);
                }
                else
                {
                    DoAppend(otherComplex.ComplexSamples, other.SampleCount * 2);
                }

                // Update all the meta info.
                UpdateDataMetaInformation(other);

                // Notify data changed.
                OnDataChanged(args);
            }
            else
            {
                base.AppendToSelf(other);
            }
        }

        /// <summary>
        /// Sets the sample data.
        /// </summary>
        internal override void SetSamples(IEnumerable<double> samples, long sampleCount)
        {
            // As in the constructors, a count of complex samples becomes a count of stored
            // doubles.
            base.SetSamples(samples, IsComplex ? sampleCount * 2 : sampleCount);
        }

        /// <summary>
        /// Sets the sample count.
        /// </summary>
        protected override void SetSampleCount(long sampleCount)
        {
            // Shrinking goes through TrimEnd so the count is converted to stored doubles only
            // once. Growing passes a doubled count straight to the base.
            if (sampleCount < SampleCount)
            {
                TrimEnd((int)(SampleCount - sampleCount));
            }
            else
            {
                base.SetSampleCount(IsComplex ? sampleCount * 2 : sampleCount);
            }
        }

        /// <summary>
        /// Gets I samples from an interleaved sequence.
        /// </summary>
        private static IEnumerable<double> GetISamples(IEnumerable<double> interleaved)
        {
            using (var iter = interleaved.GetEnumerator())
            {
                while (iter.MoveNext())
                {
                    yield return iter.Current;
                    if (!iter.MoveNext()) { yield break; }
                }
            }
        }

        /// <summary>
        /// Gets Q samples from an interleaved sequence.
        /// </summary>
        private static IEnumerable<double> GetQSamples(IEnumerable<double> interleaved)
        {
            using (var iter = interleaved.GetEnumerator())
            {
                if (!iter.MoveNext()) { yield break; }
                while (iter.MoveNext())
                {
                    yield return iter.Current;
                    if (!iter.MoveNext()) { yield break; }
                }
            }
        }

        /// <summary>
        /// Interleaves data.
        /// </summary>
        private IEnumerable<double> UpdateInterleavedSamples(ComplexSample sampleType, IEnumerable<double> interleaved, IEnumerable<double> samples)
        {
            // Rebuilds the interleaved stream with one component replaced by the converted values
            // and the other passed through. Output stops as soon as the converted sequence runs
            // out, so a converter that returns fewer values than SampleCount shortens the data.
            using (var iterInt = interleaved.GetEnumerator())
            using (var iterSamples = samples.GetEnumerator())
            {
                var hasMore = true;
                if (sampleType == ComplexSample.InPhase)
                {
                    hasMore = iterInt.MoveNext();

                    while (hasMore)
                    {
                        if (!iterSamples.MoveNext())
                        {
                            yield break;
                        }

                        yield return iterSamples.Current;

                        iterInt.MoveNext();
                        yield return iterInt.Current;
                        hasMore = iterInt.MoveNext();
                    }
                }
                else
                {
                    hasMore = iterInt.MoveNext();

                    while (hasMore)
                    {
                        yield return iterInt.Current;

                        iterInt.MoveNext();
                        if (!iterSamples.MoveNext())
                        {
                            yield break;
                        }
                        yield return iterSamples.Current;

                        hasMore = iterInt.MoveNext();
                    }
                }
            }
        }
    }
}
