using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Types;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Numerics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Capture.Standard
{
    /// <summary>
    /// Default implementation of <c>IDemuxer</c> for the <c>StandardDataCaptureDevice</c>, supports composable streams.
    /// </summary>
    public class StandardMultiChannelDemuxer : MultiChannelDemuxerBase
    {
        #region Instance variables
        /// <summary>
        /// Set while a streaming push is being served, so later stream pushes reuse the captured
        /// sequence and settings instead of rebuilding them.
        /// </summary>
        private bool streamInProgress = false;
        private Dictionary<DeviceDataSource, IDataMetaInformation> channelSettings;
        private Dictionary<DeviceDataSource, long> expectedSamplesCount;
        /// <summary>
        /// Copy of the configured sequence taken at push time; a channel may appear several times,
        /// which marks the repeating interleaved layout.
        /// </summary>
        List<DeviceDataSource> sequence = new List<DeviceDataSource>();
        /// <summary>
        /// One entry per enabled channel id, sorted by id, taken from the first occurrence in the
        /// sequence.
        /// </summary>
        List<DeviceDataSource> enabledChannels = new List<DeviceDataSource>();
        #endregion

        #region Constructor
        /// <summary>
        /// Initialize new instance for <c>IDataCaptureDevice</c> instance
        /// </summary>
        /// <param name="parent">The parent data capture device</param>
        public StandardMultiChannelDemuxer(IDataCaptureDevice parent) : base(parent) { }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the enabled channels
        /// </summary>
        protected override IEnumerable<DeviceDataSource> EnabledChannels
        {
            get
            {
                lock (LockObject)
                {
                    // Returns the live list, not a copy; the lock only guards the read of the
                    // reference.
                    return enabledChannels;
                }
            }
        }

        /// <summary>
        /// Gets or sets a flag indicating if data is interleaved or not
        /// </summary>
        protected bool IsInterleaved { get; private set; }

        /// <summary>
        /// Gets the channel settings for the push request
        /// </summary>
        protected Dictionary<DeviceDataSource, IDataMetaInformation> ChannelSettings => channelSettings;

        protected List<DeviceDataSource> Sequence => sequence;

        #endregion

        #region Override Members
        /// <summary>
        /// Method called when a push data event is received
        /// </summary>
        protected override void OnPushDataRequest()
        {
            base.OnPushDataRequest();

            lock (LockObject)
            {
                /*
                 * If this is a stream request and a stream is in progress
                 * continue using the settings from the last push request.
                 * This way users have a chance to change the capture config
                 * after a capture has been scheduled but before it has started.
                 */
                if (IsStreaming && streamInProgress)
                {
                    // Keeps the settings snapshotted at the start of the stream, so configuration
                    // edits made afterwards do not change how buffers are split.
                    return;
                }

                streamInProgress = IsStreaming;

                sequence.Clear();
                sequence.AddRange(Parent.ChannelConfiguration.ChannelSequence);

                enabledChannels.Clear();
                // Duplicates from a repeating sequence are removed here so each channel is
                // reported once.
                enabledChannels.AddRange(
                    sequence.Where(ch => ch.CaptureSettings.IsEnabled)
                            .GroupBy(ch => ch.ChannelId)
                            .Select(g => g.First())
                            .OrderBy(ch => ch.ChannelId));

                enabledChannels.ForEach(ch => ch.IsStreaming = IsStreaming);

                IsInterleaved = Parent.ChannelConfiguration.Interleaved;

                // Keyed by the first instance of each channel id; lookups in GetLazyRawChannelData
                // assume every sequence entry resolves to one of these keys.
                channelSettings =
                    sequence.GroupBy(ch => ch.ChannelId)
                            .Select(g => g.First())
                            .ToDictionary(ch => ch, ch => ch.GenerateMetaInfo());

                expectedSamplesCount =
                    enabledChannels.ToDictionary(
                        ch => ch,
                        ch => (long)ch.ActiveCaptureSettings.SampleCount);

                // Checked after the state has been rebuilt, so on failure the cleared lists and
                // new dictionaries are left in place.
                if (!sequence.Any())
                {
                    throw new InvalidOperationException("Invalid channel sequence specified, no channels enabled or included in the sequence");
                }
            }
        }

        /// <summary>
        /// Method called when pushing data is completed
        /// </summary>
        protected override void OnPushDataCompleted()
        {
            base.OnPushDataCompleted();

            lock (LockObject)
            {
                /*
                 * Skip if streaming was stopped
                 */
                if (!IsStreaming || !streamInProgress)
                {
                    // During an active stream the state is kept between pushes; it is only dropped
                    // when the push was not part of a stream.
                    enabledChannels.Clear();
                    sequence.Clear();
                    streamInProgress = false;
                }
            }
        }

        /// <summary>
        /// Method called when streaming has stopped
        /// </summary>
        protected override void OnStreamingStopped()
        {
            // Calls the base completion handler, not a base stopped handler.
            base.OnPushDataCompleted();

            lock (LockObject)
            {
                sequence.Clear();
                enabledChannels.ForEach(ch => ch.IsStreaming = false);
                enabledChannels.Clear();
                // Nulling the settings means any demux call after a stop, before the next push,
                // fails on the dictionary lookup.
                channelSettings = null;
                streamInProgress = false;
            }
        }

        /// <summary>
        /// Gets the raw channel data from the specified source data
        /// Do not change any state on the device as this method
        /// may be called multiple times, on arbitrary threads.
        /// </summary>
        /// <param name="channel">target channel</param>
        /// <param name="rawData">source raw data</param>
        /// <returns>
        /// The data specified <paramref name="rawData"/> for 
        /// <paramref name="channel"/>
        /// </returns>
        protected override byte[] GetRawChannelData(DeviceDataSource channel, byte[] rawData)
        {
            channel.AssertNotNull(nameof(channel), null);
            rawData.AssertNotNull(nameof(rawData), null);

            var lazyRawData = GetLazyRawChannelData(channel, rawData);
            byte[] result;

            if (Parent is IBigBufferCacheProvider<byte> cacheProvider)
            {
                // Cast to int, so channel data larger than int.MaxValue bytes cannot be served
                // from the cache.
                result = cacheProvider.Cache.GetBuffer((int)lazyRawData.ByteCount, false);
            }
            else
            {
                result = ArrayExtensions.AllocateLargeArray<byte>(lazyRawData.ByteCount);
            }

            lazyRawData.GetData(result);

            return result;
        }

        /// <summary>
        /// Gets the lazy raw data for the specified target <paramref name="channel"/> from
        /// the specified <paramref name="rawData"/>.
        /// Do not change any state on the device as this method
        /// may be called multiple times, on arbitrary threads.
        /// </summary>
        /// <param name="channel">target channel</param>
        /// <param name="rawData">source raw data</param>
        /// <returns>
        /// The lazy data specified <paramref name="rawData"/> for 
        /// <paramref name="channel"/>
        /// </returns>
        protected override IDemuxer GetLazyRawChannelData(DeviceDataSource channel, byte[] rawData)
        {
            channel.AssertNotNull(nameof(channel), null);
            rawData.AssertNotNull(nameof(rawData), null);

            /*
             * Handle the interleaved, channel repeating case 
             */
            if (sequence.Count(ch => ch.ChannelId == channel.ChannelId) > 1)
            {
                // A channel that occurs more than once in the sequence needs a stride per gap
                // between its occurrences, handled separately.
                return DoGetMultiRawChannelData(channel, rawData);
            }

            /*
             * Handle the interleaved, non-channel repeating case 
             */
            if (IsInterleaved)
            {
                // Bytes per full pass over the sequence; e.g. channels of 2, 2 and 4 bytes give a
                // stride of 8.
                var sampleStride = sequence.Select(ch => channelSettings[ch]).AggregateBytesPerSequence();
                // Sum of the bytes for the entries before the first occurrence of this channel;
                // with the example above the third channel starts at offset 4.
                var byteOffset =
                        sequence.TakeWhile(ch => ch.ChannelId != channel.ChannelId)
                                .Select(ch => channelSettings[ch])
                                .AggregateBytesPerSequence();

                var settings = channelSettings[channel];

                var sampleSize = settings.BytesPerSample;
                if (settings.IsComplex)
                {
                    // Complex samples hold two values, so each sample takes twice BytesPerSample.
                    sampleSize *= 2;
                }

                return new Deinterleaver(
                    byteOffset,
                    // Add stride together for all channels in the sequence.
                    Enumerable.Repeat(sampleStride, 1),
                    sampleSize,
                    rawData);
            }

            /*
             * Handle the non-interleaved case 
             */
            var currentSettings = channelSettings[channel];
            // Non-interleaved data is laid out channel after channel, so the offset is the total
            // size of all earlier blocks.
            var totalOffset = (int)sequence.TakeWhile(ch => ch.ChannelId != channel.ChannelId)
                                 .Select(ch => channelSettings[ch])
                                 .CalcTotalSampleBytes();

            // Int arithmetic; SampleCount times BytesPerSample above int.MaxValue overflows.
            var size = (int)currentSettings.SampleCount * currentSettings.BytesPerSample;

            if (currentSettings.IsComplex)
            {
                size *= 2;
            }

            return new Splitter(totalOffset, size, rawData);
        }

        protected IDemuxer DoGetMultiRawChannelData(DeviceDataSource channel, byte[] rawData)
        {
            if (!IsInterleaved)
            {
                // Repeated channels are only supported for interleaved data.
                throw new NotImplementedException("Invalid channel sequence. Only non-repeating sequences are implemented at present");
            }

            var settings = channelSettings[channel];
            // Despite the name, this is the byte offset of the first occurrence of the channel.
            var sampleStride = 
                    sequence.TakeWhile(ch => ch.ChannelId != channel.ChannelId)
                            .Select(ch => channelSettings[ch])
                            .AggregateBytesPerSequence();

            var sampleSize = settings.BytesPerSample;
            if (settings.IsComplex)
            {
                sampleSize *= 2;
            }

            return new Deinterleaver(
                sampleStride,
                GetStrides(channel),
                sampleSize,
                rawData);
        }

        protected IEnumerable<int> GetStrides(DeviceDataSource channel)
        {
            int runningStride = 0;
            // Rotates the sequence to start at this channel, so each stride measures the gap from
            // one occurrence to the next, wrapping around.
            var channels = sequence.SkipWhile(ch => ch.ChannelId != channel.ChannelId)
                                     .Concat(sequence.TakeWhile(ch => ch.ChannelId != channel.ChannelId))
                                     .ToList();

            foreach (var ch in channels)
            {
                // A stride is emitted each time the channel reappears; the non-zero check skips
                // the first entry, which is the channel itself.
                if (ch.ChannelId == channel.ChannelId && runningStride != 0)
                {
                    yield return runningStride;
                    runningStride = 0;
                }

                var settings = channelSettings[ch];
                if (settings.IsComplex)
                {
                    runningStride += (settings.BytesPerSample * 2);
                }
                else
                {
                    runningStride += settings.BytesPerSample;
                }
            }

            // The last stride runs from the final occurrence, through the wrap, back to the first
            // one. E.g. sequence A,B,A,C with 2 bytes each gives strides 4 and 4 for A.
            yield return runningStride;
        }

        #endregion
    }
}
