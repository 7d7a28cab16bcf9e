namespace DortaTor.Csa.Evaluation.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using DortaTor.Csa.Evaluation.Data.Enumerations;
    using DortaTor.Csa.Evaluation.Data.Exceptions;
    using DortaTor.Csa.Evaluation.Data.Interfaces;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Numerics;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// A simple data structure containing purely numerical data (without any separate X information).
    /// </summary>
    public class SampleData : XyDataBase<double, double>, ISampleDataUniqueId, ITimeOffsetCaptureParameter
    {
        /// <summary>
        /// The range of a valid <see cref="SampleFrequencyHz" />.
        /// A sample rate value of -1 indicates that the data set is a variable sample rate,
        /// that is, a sample may occur at any time.
        /// </summary>
        public static readonly decimal VariableSampleFrequency = -1.0M;

        /// <summary>
        /// The maximum total number of samples a <see cref="SampleData" /> instance supports.
        /// </summary>
        public static readonly long RuntimeMaxSampleSetCount = Int32.MaxValue;

        /// <summary>
        /// Largest number of doubles that fits in one array below the large-object size limit,
        /// capped at 0x7FEFFFFF elements. When the limit is unknown, the same cap is used on its
        /// own.
        /// </summary>
        private static readonly long SegmentedThreshold = RuntimeEnvironment.LargeObjectByteSizeLimit > 0 ?
            (int)Math.Min(0x7FEFFFFFL, RuntimeEnvironment.LargeObjectByteSizeLimit / sizeof(double))
            : 0x7FEFFFFF;

        /// <summary>
        /// The sample threshold for using a lazy concat of added samples.
        /// If the size of other is less than this threshold and the new SampleData is likely to exceed this
        /// threshold, then a newly allocated array is created.
        /// The value can be changed in a derived type to alter the performance characteristics.
        /// </summary>
        private static readonly long LazyAppendThreshold = 1024 * 256;

        /// <summary>
        /// The sample threshold for using an allocated array.
        /// If the size of other is less than this amount, a newly allocated array will be used.
        /// </summary>
        private static readonly long LazyAppendMinThreshold = 2;

        private List<ReadOnlyDataMetaInformation> dataHistory;
        private DataMetaInformation currentInfo;
        private ISegmentedArray<double> samples;
        private long internalSampleCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="SampleData" /> class.
        /// </summary>
        public SampleData() : this(new DataMetaInformation(), new double[0], 0M)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SampleData" /> class.
        /// </summary>
        /// <param name="info">The meta-information associated with these <paramref name="samples" />.</param>
        /// <param name="samples">Samples to store in the <see cref="SampleData" />.</param>
        /// <param name="sampleFrequencyHz">
        /// The frequency of the samples in hertz.  A sample rate value of
        /// -1 indicates that the data set is a variable sample rate, that is,
        /// a sample may occur at any time.
        /// </param>
        public SampleData(IDataMetaInformation info, double[] samples, decimal sampleFrequencyHz) : this(info, new SegmentedArrayWrapper<double>(samples), sampleFrequencyHz)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SampleData" /> class.
        /// </summary>
        /// <param name="info">The meta-information associated with these <paramref name="samples" />.</param>
        /// <param name="samples">Samples to store in the <see cref="SampleData" />.</param>
        /// <param name="sampleFrequencyHz">
        /// The frequency of the samples in hertz.  A sample rate value of
        /// -1 indicates that the data set is a variable sample rate, that is,
        /// a sample may occur at any time.
        /// </param>
        public SampleData(IDataMetaInformation info, ISegmentedArray<double> samples, decimal sampleFrequencyHz)
            : this(info, samples, samples.Length, sampleFrequencyHz)
        {
        }

        /// <summary>
        /// Event that this <see cref="SampleData" /> raises when its internal data changes.
        /// </summary>
        public event EventHandler DataChanged;

        /// <summary>
        /// Gets a value indicating whether this instance is mutable, allowing modification
        /// of its <see cref="YData" /> values.
        /// </summary>
        public bool IsMutable { get; internal set; } = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="SampleData" /> class, using the
        /// specified enumeration for the values of the samples.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="lazySamples">The lazy samples.</param>
        /// <param name="sampleCount">The sample count.</param>
        /// <param name="sampleFrequencyHz">
        /// The frequency of the samples in hertz.  A sample rate value of
        /// -1 indicates that the data set is a variable sample rate, that is,
        /// a sample may occur at any time.
        /// </param>
        public SampleData(IDataMetaInformation info, IEnumerable<double> lazySamples, int sampleCount, decimal sampleFrequencyHz)
            : base(Enumerable.Empty<double>(), Enumerable.Empty<double>())
        {
            ExceptionHelpers.AssertParameterNotNull(info, "info");
            ExceptionHelpers.AssertParameterNotNull(lazySamples, "lazySamples");
            // Any info that is not already a DataMetaInformation is copied into one, so the
            // instance always owns a mutable current info.
            this.currentInfo = info as DataMetaInformation;

            if (this.currentInfo == null)
            {
                this.currentInfo = new DataMetaInformation(info);
            }

            // This type only holds real values, so the flag is forced to false whatever the
            // incoming info says.
            this.currentInfo["IsComplex"] = false;
            this.SetInternalSamples(lazySamples, sampleCount);

            this.dataHistory = new List<ReadOnlyDataMetaInformation>();
            // Index 0 of the history is always the newest entry; later updates insert in front of
            // it.
            this.dataHistory.Insert(0, new ReadOnlyDataMetaInformation(this.currentInfo));

            // Name is the last part of SourcePath after splitting on '.' and '\\'. For a path
            // ending in a file extension, that is the extension.
            this.Name = info.SourcePath.Split(new[] { '.', '\\' }).LastOrDefault();
            // The frequency is set last because it rebuilds the axis labels and raises
            // DataChanged, which reads the info and samples set above.
            this.SetSampleFrequency(sampleFrequencyHz);
        }

        /// <summary>
        /// Gets the data history of this instance.  The history includes information
        /// about any modification to the data or samples.
        /// </summary>
        public virtual IEnumerable<IDataMetaInformation> DataHistory => this.dataHistory.AsReadOnly();

        /// <summary>
        /// Gets a value indicating whether this instance is complex.
        /// </summary>
        /// <value><c>true</c> if this instance is complex; otherwise, <c>false</c>.  This implementation always returns <c>false</c>.</value>
        public virtual bool IsComplex => false;

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is read only; otherwise, <c>false</c>.  This implementation always returns <c>false</c>.
        /// </value>
        public virtual bool IsReadOnly => false;

        /// <summary>
        /// Gets the frequency of the samples in Hz.
        /// </summary>
        /// <value>The frequency of the samples in Hz.</value>
        /// <remark>This value is defined in local storage and can be set by the implementing class or assigned by a higher authority.</remark>
        public decimal SampleFrequencyHz => (decimal)this.CurrentInfo["SampleFrequencyHz"];

        /// <summary>
        /// Gets the number of samples contained by this instance.  This value will never
        /// exceed the value returned by <see cref="RuntimeMaxSampleSetCount" />.
        /// </summary>
        public virtual int SampleCount
        {
            get
            {
                // Counts beyond Int32.MaxValue are reported as -1 instead of a wrapped value.
                if (this.InternalSampleCount > Int32.MaxValue)
                {
                    return -1;
                }

                return (int)this.InternalSampleCount;
            }
        }

        /// <summary>
        /// Gets the time offset (in samples) to add to the x-axis distance value reported in <see cref="XData" />.
        /// </summary>
        /// <value>
        /// The time offset (in samples) to add to the x-axis distance value reported in <see cref="XData" />.
        /// </value>
        public double TimeOffset => (double)this.CurrentInfo["TimeOffset"];

        /// <summary>
        /// Gets the x-values of the samples in this instance.
        /// </summary>
        /// <remarks>
        /// The value is calculated by the result of <see cref="SampleFrequencyHz" />
        /// For example, if the value returned by <see cref="SampleFrequencyHz" /> is 8000.
        /// </remarks>
        /// <value>The x-values of the samples.</value>
        public override IEnumerable<double> XData
        {
            get
            {
                // Exclusive upper bound for x: the first x is TimeOffset and there are SampleCount
                // values in total.
                double count = (this.SampleCount) + this.TimeOffset;

                // With a variable rate (negative frequency), the x values are plain sample numbers
                // starting at TimeOffset.
                if (this.SampleFrequencyHz < 0)
                {
                    for (double x = this.TimeOffset; x < count; x++)
                    {
                        yield return x;
                    }
                }
                else
                {
                    // Interval in milliseconds between samples, e.g. 8000 Hz gives 0.125 ms, so
                    // the sample at x = 4 is plotted at 0.5 ms. A frequency of 0 makes this
                    // division throw when enumerated.
                    var xInterval = (double)(1000.0M / this.SampleFrequencyHz);
                    for (double x = this.TimeOffset; x < count; x++)
                    {
                        yield return x * xInterval;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the values of the samples.
        /// </summary>
        public override IEnumerable<double> YData => this.samples.AsEnumerable();

        /// <summary>
        /// Gets the number of y-values in this <see cref="IXyData" />.
        /// </summary>
        /// <value>The number of y-values in this <see cref="IXyData" />.</value>
        public override int Count => this.SampleCount;

        /// <summary>
        /// Gets or sets a value indicating whether the data supports append operations.
        /// </summary>
        public bool AppendEnabled { get; set; }

        /// <summary>
        /// Gets the current information.
        /// </summary>
        protected DataMetaInformation CurrentInfo
        {
            get
            {
                return this.currentInfo;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is array backed.  This is <see langword="true" />
        /// if the <see cref="YData" /> are evaluated and stored locally in an array instance.
        /// </summary>
        protected bool IsArrayBacked
        {
            get
            {
                // A non-lazy store counts as array backed, and so does a lazy one once it has been
                // evaluated.
                return !(this.samples is LazySegmentedArray<double> lazy) || lazy.IsEvaluated;
            }
        }

        /// <summary>
        /// Gets or sets the value indicating the number of samples stored by this instance.
        /// </summary>
        /// <value>
        /// The sample count up to the maximum possible value of <see cref="SampleData.RuntimeMaxSampleSetCount" />.
        /// </value>
        private long InternalSampleCount
        {
            get
            {
                return this.internalSampleCount;
            }

            set
            {
                if (this.internalSampleCount != value)
                {
                    this.internalSampleCount = value;
                    // The stored meta-information always mirrors the current count, so serialized
                    // and history entries carry it.
                    this.currentInfo.SampleCount = this.SampleCount;
                }
            }
        }

        /// <summary>
        /// Gets the sample at the specified index.
        /// </summary>
        /// <param name="index">The index of the sample.</param>
        /// <returns>The sample value.</returns>
        public double this[int index] => this.GetData(index);

        /// <summary>
        /// Determines whether a sample set of a given size is supported on the current platform.
        /// </summary>
        /// <param name="sampleCount">The number of samples.</param>
        /// <returns>A <see cref="ValidationResult" /> instance indicating whether <paramref name="sampleCount" /> is within range.</returns>
        public static ValidationResult IsSupportedSize(long sampleCount)
        {
            // Outside the range 0 to RuntimeMaxSampleSetCount, both inclusive, the check fails. A
            // negative maximum would turn the check off.
            return RuntimeMaxSampleSetCount >= 0 && (sampleCount < 0 || sampleCount > RuntimeMaxSampleSetCount)
                ? new ValidationResult(
                    ValidationMessageType.Error,
                    ValidationMessageCode.Error,
                    $"The {nameof(sampleCount)} must be between 0 and {RuntimeMaxSampleSetCount}")
                    : ValidationResult.Success;
        }

        /// <summary>
        /// Gets a sample at the specified index.
        /// </summary>
        /// <param name="index">The index of the sample.</param>
        /// <returns>The sample data for the sample at <paramref name="index" />.</returns>
        public virtual double GetData(int index)
        {
            return this.samples[index];
        }

        /// <summary>
        /// Returns a new <see cref="ISampleData" /> instance with a copy of the samples in within the specified
        /// index and end indexes.
        /// </summary>
        /// <remarks>
        /// The meta-information of the returned object are copies of the current instances meta-information.
        /// </remarks>
        /// <param name="start">The start index, inclusive.</param>
        /// <param name="end">The end index, inclusive.</param>
        /// <returns>A new <see cref="SampleData" /> instance with copied samples.</returns>
        public virtual ISampleData GetRange(int start, int end)
        {
            // Both bounds are inclusive indexes, so an empty set rejects every call. The result
            // holds end - start + 1 samples.
            ExceptionHelpers.AssertParameterInRange(start, 0, this.InternalSampleCount - 1, nameof(start));
            ExceptionHelpers.AssertParameterInRange(end, 0, this.InternalSampleCount - 1, nameof(end));

            ExceptionHelpers.AssertParameterGreaterThanOrEqualTo(end, start, nameof(end));
            // The clone skips copying samples because the range replaces them straight after.
            var range = this.DoClone(false);
            range.InternalSampleCount = (end - start) + 1;
            // A mutable source is copied now; an immutable one is read lazily, since its values
            // cannot change later.
            if (this.IsMutable)
            {
                range.samples = SampleData.CreateSegmentedArray(range.InternalSampleCount);
                this.samples.CopyTo(start, range.samples, 0, range.InternalSampleCount);
            }
            else
            {
                range.samples = new LazySegmentedArray<double>(
                    this.samples.Skip(start).Take((int)range.InternalSampleCount), range.InternalSampleCount);
            }

            return range;
        }

        /// <summary>
        /// Copies the data to the destination array.
        /// </summary>
        /// <param name="sourceIndex">The zero-based source index to start copying from.</param>
        /// <param name="destinationArray">The destination array.</param>
        /// <param name="destinationIndex">The zero-based destination index to start copying the data to.</param>
        /// <param name="length">The number of samples to copy.</param>
        public virtual void CopyTo(int sourceIndex, double[] destinationArray, int destinationIndex, int length)
        {
            this.samples.CopyTo(sourceIndex, destinationArray, destinationIndex, length);
        }

        /// <summary>
        /// Applies a conversion to the current samples.
        /// </summary>
        /// <param name="convertToInfo">The converted to information.</param>
        /// <param name="converter">The converter which returns converted values from the existing samples.</param>
        /// <remarks>
        /// The <see cref="DataChanged" /> event may be raised if any data changed.
        /// </remarks>
        /// <exception cref="InvalidOperationException">
        /// The <see cref="IsMutable" /> is <see langword="false" />.
        /// </exception>
        public virtual void ApplyConversion(IDataMetaInformation convertToInfo, SampleConverter converter)
        {
            ExceptionHelpers.AssertParameterNotNull(convertToInfo, nameof(convertToInfo));
            ExceptionHelpers.AssertParameterNotNull(converter, nameof(converter));

            if (!this.IsMutable)
            {
                throw new InvalidOperationException("Data cannot be modified, this SampleData is immutable!");
            }

            var index = 0;

            try
            {
                // Ensure that the pre-conversion data is array backed.
                if (!this.IsArrayBacked)
                {
                    this.ConvertToArrayBacked();
                }

                // The converter always receives the newest history entry as the source
                // description.
                var convertedValues = converter(this.samples, this.dataHistory[0], convertToInfo);
                // When the converter writes in place and returns the same store, no copy-back is
                // needed.
                if (!ReferenceEquals(this.samples, convertedValues))
                {
                    foreach (var sample in convertedValues)
                    {
                        // The converted values overwrite samples from index 0. If the converter
                        // yields more values than the store holds, the extra write fails and is
                        // reported with its index.
                        this.samples[index++] = sample;
                    }
                }
            }
            catch (Exception ex)
            {
                // index is the first sample not written, so earlier samples may already hold
                // converted values when this is thrown.
                throw new Exception<ConvertSamplesExceptionArgs>(
                    new ConvertSamplesExceptionArgs(index),
                    $"Failed to convert samples starting at index {index}",
                    ex);
            }

            // The target info gets a new id so that the new history entry is distinct from any
            // earlier use of the same info object.
            if (convertToInfo is DataMetaInformation info)
            {
                info.UniqueId = Guid.NewGuid();
            }

            this.UpdateUniqueId(convertToInfo);
            this.UpdateDataMetaInformation(convertToInfo);
            this.OnDataChanged();
        }

        /// <summary>
        /// Applies a conversion to the current samples using a lazy evaluation.
        /// </summary>
        /// <param name="convertToInfo">The converted to information.</param>
        /// <param name="converter">The converter which returns converted values from the existing samples.</param>
        /// <remarks>
        /// The <see cref="DataChanged" /> event may be raised if any data changed.
        /// </remarks>
        public virtual void ApplyLazyConversion(IDataMetaInformation convertToInfo, SampleConverter converter)
        {
            ExceptionHelpers.AssertParameterNotNull(convertToInfo, nameof(convertToInfo));
            ExceptionHelpers.AssertParameterNotNull(converter, nameof(converter));

            if (!this.IsMutable)
            {
                throw new InvalidOperationException("Data cannot be modified, this SampleData is immutable!");
            }

            // Nothing is evaluated here; conversion errors surface later, while enumerating,
            // through Checked with the failing index.
            var convertedValues = converter(this.samples, this.dataHistory[0], convertToInfo);
            if (!ReferenceEquals(this.samples, convertedValues))
            {
                // The converted sequence is forced to the current count so the lazy length always
                // matches InternalSampleCount.
                this.samples = new LazySegmentedArray<double>(SampleData.Checked(convertedValues, this.InternalSampleCount), this.InternalSampleCount);
            }

            if (convertToInfo is DataMetaInformation info)
            {
                info.UniqueId = Guid.NewGuid();
            }

            // Base this SampleData off of the info from the converter.
            this.UpdateUniqueId(convertToInfo);
            this.UpdateDataMetaInformation(convertToInfo);
            this.OnDataChanged();
        }

        /// <summary>
        /// Trims the samples from the beginning of the data set.
        /// </summary>
        /// <param name="count">The count.</param>
        public virtual void TrimStart(int count)
        {
            // count may equal the whole length, which leaves an empty set.
            count.AssertInRange(0, (int)this.InternalSampleCount, nameof(count));
            if (!this.IsMutable)
            {
                throw new InvalidOperationException("Data cannot be modified, this SampleData is immutable!");
            }

            // The count is lowered before the store is rebuilt, so the new lazy array takes the
            // reduced length.
            this.InternalSampleCount -= count;
            // Skip wraps the old store, so the trimmed samples stay reachable until the lazy array
            // is evaluated.
            this.samples = new LazySegmentedArray<double>(this.samples.Skip(count), this.InternalSampleCount);
            this.OnDataChanged();
        }

        /// <summary>
        /// Trims the samples from the end of the data set.
        /// </summary>
        /// <param name="count">The count.</param>
        public virtual void TrimEnd(int count)
        {
            count.AssertInRange(0, (int)this.InternalSampleCount, nameof(count));
            if (!this.IsMutable)
            {
                throw new InvalidOperationException("Data cannot be modified, this SampleData is immutable!");
            }

            this.InternalSampleCount -= count;
            // The old store is read through Take, so only the first InternalSampleCount values
            // stay visible.
            this.samples = new LazySegmentedArray<double>(this.samples.Take((int)this.InternalSampleCount), this.InternalSampleCount);
            this.OnDataChanged();
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            return this.DoClone(true);
        }

        /// <summary>
        /// Saves the settings.
        /// </summary>
        /// <returns>An XElement containing the settings.</returns>
        public XElement SerializeNode()
        {
            var node = new XElement("SampleData");
            node.SetAttributeValue("SampleCount", this.SampleCount);
            node.SetAttributeValue("IsComplex", this.IsComplex);
            node.SetAttributeValue("SampleFrequencyHz", this.SampleFrequencyHz);

            var history = new XElement("DataHistory");
            foreach (var info in this.DataHistory)
            {
                history.Add(info.SerializeNode());
            }

            node.Add(history);

            return node;
        }

        /// <summary>
        /// Restores the settings.
        /// </summary>
        /// <param name="element">The element that contains the settings.</param>
        public void DeSerializeNode(XElement element)
        {
            var historyElements = element.Element("DataHistory");

            var dataHistory = new List<DataMetaInformation>();
            foreach (var e in historyElements.Elements())
            {
                var info = new DataMetaInformation();
                info.DeSerializeNode(e);
                dataHistory.Add(info);
            }

            // The first serialized entry is the newest one, matching the insert-at-front order of
            // the history. An empty history element makes First throw.
            this.currentInfo = dataHistory.First();
            this.dataHistory.Clear();
            dataHistory.ForEach(d => this.dataHistory.Add(new ReadOnlyDataMetaInformation(d)));

            // When the attribute is absent, the current count is used, so the sample count stays
            // unchanged.
            int count = element.AttributeValue("SampleCount", this.SampleCount);
            // Only the count is restored, not the values: a larger count pads with zeros and a
            // smaller one trims.
            this.SetSampleCount(count);
            this.Name = this.currentInfo.SourcePath.Split(new[] { '.', '\\' }).LastOrDefault();
            this.UpdateXYLabels();
            this.OnDataChanged();
        }

        /// <summary>
        /// Determines whether the specified data is appendable to this instance.
        /// </summary>
        /// <param name="other">Another set of data to test for appending.</param>
        /// <returns><c>true</c> if the specified data is appendable; otherwise, <c>false</c>.</returns>
        public virtual bool IsAppendable(ISampleData other)
        {
            // Appending is refused when it is disabled, when other is null, or when the combined
            // count falls outside the supported size.
            return this.AppendEnabled
                ? other == null
                    ? false
                    : SampleData.IsSupportedSize(this.SampleCount + other.SampleCount) == ValidationResult.Success
                : false;
        }

        /// <summary>
        /// Append samples from the other instance onto the end of those in this instance
        /// returning a new <see cref="ISampleData" /> instance.
        /// </summary>
        /// <remarks>
        /// If the data cannot be appended, that is, when <see cref="IsAppendable" />
        /// returns false for the specified data, an <see cref="ArgumentException" />
        /// is raised.
        /// </remarks>
        /// <returns>A new instance of <see cref="ISampleData" /> containing the appended samples.</returns>
        public virtual ISampleData AppendFrom(ISampleData other)
        {
            other.AssertNotNull(nameof(other));
            // An empty other still produces a clone, even when appending is disabled.
            if (other.SampleCount == 0)
            {
                return this.Clone() as ISampleData;
            }

            if (!this.IsAppendable(other))
            {
                throw new ArgumentException("The data cannot be appended!", nameof(other));
            }

            var clone = this.Clone() as SampleData;
            clone.AppendToSelf(other);
            // The clone is always mutable so that the append can run; the source's mutability is
            // reapplied afterwards.
            clone.IsMutable = this.IsMutable;
            return clone;
        }

        /// <summary>
        /// Appends the data from the specified data to the end of this instance,
        /// modifying the current instance.
        /// </summary>
        /// <remarks>
        /// If the data cannot be appended, that is, when <see cref="IsAppendable" />
        /// returns false for the specified data, an <see cref="ArgumentException" />
        /// is raised.
        /// </remarks>
        /// <exception cref="InvalidOperationException">
        /// The <see cref="IsMutable" /> is <see langword="false" />.
        /// </exception>
        public virtual void AppendToSelf(ISampleData other)
        {
            other.AssertNotNull(nameof(other));
            // An empty other is a no-op that raises no DataChanged event.
            if (other.SampleCount == 0)
            {
                return;
            }

            if (!this.IsAppendable(other))
            {
                throw new ArgumentException("The data cannot be appended!", nameof(other));
            }

            if (!this.IsMutable)
            {
                throw new InvalidOperationException("Data cannot be modified, this SampleData is immutable!");
            }

            // The event arguments take the counts from before the append, because the count
            // changes below.
            var args = new SampleDataAppendEventArgs(this.SampleCount, other.SampleCount);
            // A mutable source is copied now, so that later changes to it cannot show through a
            // lazy concatenation.
            if (other.IsMutable)
            {
                var copiedSamples = ArrayExtensions.AllocateLargeArray<double>(other.SampleCount);
                other.CopyTo(0, copiedSamples, 0, other.SampleCount);
                this.DoAppend(copiedSamples, copiedSamples.Length);
            }
            else
            {
                this.DoAppend(other.YData, other.SampleCount);
            }

            // Base this SampleData off of the info from the other instance.
            this.UpdateUniqueId(other.DataHistory.Last());
            this.UpdateDataMetaInformation(other);
            this.OnDataChanged(args);
        }

        /// <summary>
        /// Determines whether the specified data is appendable to this instance.
        /// </summary>
        /// <param name="other">Another set of data to test for appending.</param>
        /// <returns><c>true</c> if the specified data is appendable; otherwise, <c>false</c>.</returns>
        bool IAppendable.IsAppendable(object other)
        {
            var sampleData = other as ISampleData;
            if (sampleData == null)
            {
                return false;
            }

            return this.IsAppendable(sampleData);
        }

        /// <summary>
        /// Append samples from the other instance onto the end of those in this instance
        /// returning a new <see cref="SampleData" /> instance.
        /// </summary>
        /// <remarks>
        /// If the data cannot be appended, that is, when <see cref="IsAppendable" />
        /// returns false for the specified data, an <see cref="ArgumentException" />
        /// is raised.
        /// </remarks>
        /// <returns>A new instance of <see cref="ISampleData" /> containing the appended samples.</returns>
        object IAppendable.AppendFrom(object other)
        {
            other.AssertNotNull(nameof(other));
            var sampleData = other as ISampleData;
            if (sampleData == null)
            {
                throw new ArgumentException("The data is not compatible and cannot be appended!", nameof(other));
            }

            return this.AppendFrom(sampleData);
        }

        /// <summary>
        /// Appends the data from the specified data to the end of this instance,
        /// modifying the current instance.
        /// </summary>
        /// <remarks>
        /// If the data cannot be appended, that is, when <see cref="IsAppendable" />
        /// returns false for the specified data, an <see cref="ArgumentException" />
        /// is raised.
        /// </remarks>
        void IAppendable.AppendToSelf(object other)
        {
            other.AssertNotNull(nameof(other));
            var sampleData = other as ISampleData;
            if (sampleData == null)
            {
                throw new ArgumentException("The data is not compatible and cannot be appended!", nameof(other));
            }

            this.AppendToSelf(sampleData);
        }

        /// <summary>
        /// Updates the unique ID from the specified <paramref name="metaData" />.
        /// </summary>
        /// <param name="metaData">The meta data.</param>
        /// <remarks>
        /// The <see cref="DataChanged" /> event may be raised if any data changed.
        /// </remarks>
        public void UpdateUniqueIdAndNotify(IDataMetaInformation metaData)
        {
            metaData.AssertNotNull(nameof(metaData));
            this.UpdateUniqueId(metaData);
            this.OnDataChanged();
        }

        internal static long GetSafeSampleCount(long requestedCount, long availableSamples)
        {
            if (requestedCount >= 0)
            {
                // The request is only bounded by availableSamples when that count is a supported
                // size; otherwise only the size check below applies.
                if (SampleData.IsSupportedSize(availableSamples) == ValidationResult.Success)
                {
                    requestedCount.AssertInRange(0, availableSamples, nameof(requestedCount));
                }

                var result = SampleData.IsSupportedSize(requestedCount);
                if (result != ValidationResult.Success)
                {
                    throw new ArgumentOutOfRangeException(nameof(requestedCount), requestedCount, result.Message);
                }
            }
            else
            {
                // A negative request means "all available", capped at RuntimeMaxSampleSetCount
                // when the available count is itself too large.
                requestedCount = SampleData.IsSupportedSize(availableSamples) == ValidationResult.Success
                    ? availableSamples
                    : SampleData.RuntimeMaxSampleSetCount;
            }

            return requestedCount;
        }

        internal static int GetSafeSampleCount(int requestedCount, long availableSamples)
        {
            var count = SampleData.GetSafeSampleCount((long)requestedCount, availableSamples);
            // Results above Int32.MaxValue are clamped rather than allowed to wrap on the cast.
            return count > Int32.MaxValue ? Int32.MaxValue : (int)count;
        }

        internal void UpdateUniqueId(IDataMetaInformation readOnlyMetaData)
        {
            // Updating the id counts as a change, so immutable data refuses it even though it does
            // not touch the samples.
            if (!this.IsMutable)
            {
                throw new InvalidOperationException("Data cannot be modified, this SampleData is immutable!");
            }

            // Only a mutable DataMetaInformation can take a new id; any other info is left as it
            // is.
            if (!(readOnlyMetaData is DataMetaInformation metaData))
            {
                return;
            }

            metaData.UniqueId = Guid.NewGuid();
        }

        internal virtual void SetSourcePath(string sourcePath)
        {
            if (!this.IsMutable)
            {
                throw new InvalidOperationException("Data cannot be modified, this SampleData is immutable!");
            }

            this.currentInfo["SourcePath"] = sourcePath;
            this.OnDataChanged();
        }

        internal virtual void SetSampleFrequency(decimal sampleFrequencyHz)
        {
            if (!this.IsMutable)
            {
                throw new InvalidOperationException("Data cannot be modified, this SampleData is immutable!");
            }

            this.currentInfo["SampleFrequencyHz"] = sampleFrequencyHz;
            this.UpdateXYLabels();
            this.OnDataChanged();
        }

        internal virtual void SetSamples(IEnumerable<double> samples, long sampleCount)
        {
            if (!this.IsMutable)
            {
                throw new InvalidOperationException("Data cannot be modified, this SampleData is immutable!");
            }

            this.SetInternalSamples(samples, sampleCount);
            this.OnDataChanged();
        }

        /// <summary>
        /// Increase or decrease the sample count.  This method performs no checking and
        /// should only be called after verifying that the <paramref name="sampleCount" />
        /// is both valid and different from the current <see cref="SampleCount" /> value.
        /// </summary>
        /// <param name="sampleCount">The sample count.</param>
        protected virtual void SetSampleCount(long sampleCount)
        {
            // This is an early return, so DataChanged is only raised when the count actually
            // changes.
            if (sampleCount == this.InternalSampleCount)
            {
                return;
            }

            if (sampleCount < this.InternalSampleCount)
            {
                // Shrinking goes through TrimEnd, which also throws when the data is immutable.
                this.TrimEnd((int)(this.InternalSampleCount - sampleCount));
                return;
            }

            // Growing pads the end with zeros without evaluating the existing samples.
            this.samples = new LazySegmentedArray<double>(
                    this.samples.Concat(Enumerable.Repeat(0.0, (int)(sampleCount - this.InternalSampleCount))),
                    sampleCount);
            this.InternalSampleCount = sampleCount;
            this.OnDataChanged();
        }

        /// <summary>
        /// Performs a clone operation.
        /// </summary>
        /// <param name="copySamples">if set to <c>true</c> the samples are copied and a deep copy is returned.</param>
        /// <returns>A cloned instance of the <see cref="SampleData" />.</returns>
        protected virtual SampleData DoClone(bool copySamples)
        {
            // The memberwise copy still shares samples and event subscribers, so both are replaced
            // below.
            var newData = (SampleData)this.MemberwiseClone();
            // Subscribers of the source must not receive change events raised by the copy.
            newData.DataChanged = null;
            newData.currentInfo = new DataMetaInformation(this.currentInfo);
            newData.dataHistory = new List<ReadOnlyDataMetaInformation>();
            newData.IsMutable = true;
            // The copy gets its own newest entry, built from its own current info, followed by
            // clones of the older entries.
            newData.dataHistory.Add(new ReadOnlyDataMetaInformation(newData.currentInfo));
            var copyHistory = this.dataHistory.Skip(1);
            foreach (var d in copyHistory)
            {
                newData.dataHistory.Add((ReadOnlyDataMetaInformation)d.Clone());
            }

            // When copySamples is false, the copy still shares the source's sample store until the
            // caller replaces it.
            if (copySamples)
            {
                if (this.IsMutable)
                {
                    newData.samples = (ISegmentedArray<double>)samples.Clone();

                    // Clone will always create a deep copy and any IEnumerable should be converted into an array-backed
                    // segmented or a simple segmented array, but not both for performance implications.
                    newData.ConvertToArrayBacked();
                }
                else
                {
                    // Immutable samples are shared through a lazy wrapper instead of being copied.
                    newData.samples = new LazySegmentedArray<double>(this.samples, this.InternalSampleCount);
                }
            }

            return newData;
        }

        /// <summary>
        /// Updates the data meta information.
        /// </summary>
        /// <param name="info">
        /// The information to use while updating, that is, the container of changes.
        /// </param>
        protected virtual void UpdateDataMetaInformation(IDataMetaInformation info)
        {
            var newInfo = (DataMetaInformation)this.CurrentInfo.Clone();

            // The creation and modification dates are never copied from the incoming info; the
            // modification date is set below instead.
            foreach (var name in info.MetaInfoNames.Where(n => !(n.EqualsOrdinal("CreationDate") || n.EqualsOrdinal("ModifiedDate"))))
            {
                newInfo[name] = info[name];
            }

            // Set the new modified date to UtcNow.
            newInfo.ModifiedDate = DateTime.UtcNow;
            this.currentInfo = newInfo;

            // Each conversion adds a new history entry at the front, so the history grows by one
            // each time.
            this.dataHistory.Insert(0, new ReadOnlyDataMetaInformation(newInfo));
            this.UpdateXYLabels();
        }

        /// <summary>
        /// Updates the data meta information.
        /// </summary>
        /// <param name="other">Another set of samples whose info will set the state of the current instance.</param>
        protected virtual void UpdateDataMetaInformation(ISampleData other)
        {
            other.AssertNotNull(nameof(other));
            this.currentInfo = new DataMetaInformation(other.DataHistory.First());
            // The newest history entry is replaced rather than added, so an append leaves the
            // history length unchanged.
            this.dataHistory[0] = new ReadOnlyDataMetaInformation(this.currentInfo);
            this.UpdateXYLabels();
        }

        /// <summary>
        /// Ensures the <see cref="YData" /> is array backed by evaluating
        /// a <see cref="LazySegmentedArray{T}" />.
        /// </summary>
        protected virtual void ConvertToArrayBacked()
        {
            this.samples.RunIfType<LazySegmentedArray<double>>(lazy => { lazy.Evaluate(); });
        }

        /// <summary>
        /// Call to raise the <see cref="DataChanged" /> event.
        /// </summary>
        protected virtual void OnDataChanged()
        {
            this.OnDataChanged(new EventArgs());
        }

        /// <summary>
        /// Call to raise the <see cref="DataChanged" /> event with SampleDataUpdateEventArgs.
        /// </summary>
        protected virtual void OnDataChanged(EventArgs args)
        {
            // Raise receives the field by reference, so the handler is read from the event field
            // itself at the time of raising.
            args.Raise(this, ref this.DataChanged);
        }

        /// <summary>
        /// Does the append behavior which adds the sample to the current set.
        /// </summary>
        /// <remarks>
        /// This function should only be called when <see cref="IsMutable" /> is
        /// <see langword="true" />.  Any modifications to the samples in this method
        /// do not trigger an update to the to information.
        /// </remarks>
        /// <param name="addedSamples">The new samples.</param>
        /// <param name="count">The count.</param>
        protected virtual void DoAppend(IEnumerable<double> addedSamples, int count)
        {
            // The count is raised before the branch so that both the lazy array length and the
            // eager allocation size use the new total.
            this.InternalSampleCount += count;

            // Only appends of at most LazyAppendMinThreshold samples onto a set of at most
            // LazyAppendThreshold samples are copied eagerly; every other append wraps a lazy
            // Concat. For example, 100 old plus 2 new is copied, while 100 old plus 3 new is
            // concatenated lazily.
            if (this.InternalSampleCount > SampleData.LazyAppendThreshold || count > SampleData.LazyAppendMinThreshold)
            {
                this.samples = new LazySegmentedArray<double>(this.samples.Concat(addedSamples), this.InternalSampleCount);
                return;
            }

            var concatSamples = SampleData.CreateSegmentedArray(this.InternalSampleCount);
            var lazy = new LazySegmentedArray<double>(addedSamples, count);
            this.samples.CopyTo(0, concatSamples, 0, this.samples.LongLength);
            lazy.CopyTo(0, concatSamples, this.samples.LongLength, count);
            this.samples = concatSamples;
        }

        private static ISegmentedArray<double> CreateSegmentedArray(long sampleCount)
        {
            // A plain array is only used on a 64-bit process and when the count fits under
            // SegmentedThreshold; otherwise the samples are spread over a segmented array.
            return RuntimeEnvironment.IsRunning64bit && sampleCount <= SampleData.SegmentedThreshold
                ? new SegmentedArrayWrapper<double>(ArrayExtensions.AllocateLargeArray<double>(sampleCount))
                : new SegmentedArray<double>(sampleCount);
        }

        private static IEnumerable<double> Checked(IEnumerable<double> samples, long expected)
        {
            using (var sampleEnumerator = samples.GetEnumerator())
            {
                // Exactly expected values are yielded. A shorter source fails at the index of the
                // first missing value.
                for (long i = 0; i < expected; i++)
                {
                    try
                    {
                        // A failure raised while pulling a value is rethrown with the zero-based
                        // index i, so the caller can see which sample failed.
                        if (!sampleEnumerator.MoveNext())
                        {
                            throw new InvalidOperationException("The sample source ended before the expected sample count.");
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception<ConvertSamplesExceptionArgs>(
                            new ConvertSamplesExceptionArgs(i),
                            $"Failed to convert samples starting at index={i}",
                            ex);
                    }

                    yield return sampleEnumerator.Current;
                }
            }
        }

        private void UpdateXYLabels()
        {
            // A unit or prefix label is only shown for floating-point data that is not in codes;
            // everything else is labelled as codes.
            if (this.CurrentInfo.Format == BinaryNumberFormat.FloatingPoint && this.CurrentInfo.Unit != Units.Codes)
            {
                var prefixInfo = PrefixesInformation.EngineeringPrefixes.FirstOrDefault(p => p.Prefix == this.CurrentInfo.Prefix);
                // A prefix with no matching entry in the engineering prefixes falls back to the
                // plain unit.
                if (this.CurrentInfo.Prefix != Prefixes.None && prefixInfo != null)
                {
                    this.YLabel = $"Amplitude ({prefixInfo.SiPrefix}{this.currentInfo.Unit})";
                }
                else
                {
                    this.YLabel = $"Amplitude ({this.CurrentInfo.Unit})";
                }
            }
            else
            {
                this.YLabel = "Amplitude (Codes)";
            }

            // The x label follows the same rule as XData: negative frequencies give sample
            // numbers, all others give milliseconds.
            if (this.SampleFrequencyHz < 0)
            {
                this.XLabel = "Sample No.";
            }
            else
            {
                this.XLabel = "Time (ms)";
            }
        }

        /// <summary>
        /// Does the actual sample setting for <see cref="SampleData" /> and derived types.
        /// </summary>
        /// <param name="samples">The lazy samples as an <see cref="IEnumerable{Double}" />.</param>
        /// <param name="sampleCount">The sample count.</param>
        private void SetInternalSamples(IEnumerable<double> samples, long sampleCount)
        {
            // Counts below zero or above RuntimeMaxSampleSetCount are rejected before any storage
            // is touched.
            var result = SampleData.IsSupportedSize(sampleCount);
            if (result != ValidationResult.Success)
            {
                throw new ArgumentOutOfRangeException(nameof(sampleCount), result.Message);
            }

            // An existing segmented array of the right length is kept as the backing store without
            // copying. Any other source is wrapped lazily and checked against sampleCount.
            this.samples = samples as ISegmentedArray<double>;
            if (this.samples == null || this.samples.LongLength != sampleCount)
            {
                this.samples = new LazySegmentedArray<double>(SampleData.Checked(samples, sampleCount), sampleCount);
            }

            this.InternalSampleCount = sampleCount;
        }
    }
}
