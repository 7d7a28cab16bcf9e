using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Interfaces;

namespace DortaTor.Csa.Evaluation.Capture.Standard
{
    /// <summary>
    /// Splits high-speed capture data per channel. Channels that occur more than once in the
    /// sequence go to the multi-channel path; otherwise interleaved data is deinterleaved with a
    /// stride covering all channels' data and metadata, and non-interleaved data is split by byte
    /// offset.
    /// </summary>
    public class HSMultiChannelDemuxer : StandardMultiChannelDemuxer
    {
        #region Construction

        public HSMultiChannelDemuxer(IDataCaptureDevice parent)
            : base(parent) {}

        #endregion

        #region IMultiChannelDemuxer Implementation

        /// <summary>
        /// Both arguments must be non-null. The channel is looked up in ChannelSettings by the
        /// channel object itself, but its position in Sequence is found by ChannelId.
        /// </summary>
        protected override IDemuxer GetLazyRawChannelData(DeviceDataSource channel, byte[] rawData)
        {
            channel.AssertNotNull(nameof(channel));
            rawData.AssertNotNull(nameof(rawData));

            // A channel id that repeats in the sequence cannot be found by a single offset, so
            // those go to the multi-occurrence path before any offset is worked out.
            if (Sequence.Count(ch => ch.ChannelId == channel.ChannelId) > 1)
            {
                return DoGetMultiRawChannelData(channel, rawData);
            }

            if (this.IsInterleaved)
            {
                // For HS the Byte total per sample per channel includes headers in the unit of "bytes". So if there are 4 channels, 
                // each channel has a size of 16B. Normally when we Deinterleave, we prefer to use an element size that is the aggregate 
                // of what ALL the channels have (ie: 4, in this case), with each data set being, 2 bytes total (1 sample of 2 bytes). 
                // For HS, we cannot deinterleave by 2 bytes because each channel actually has a size (2 byte sample + metadata = 16 bytes) 
                // so we must in this case, manually set the stride to 16 bytes because that's how many bytes
                // is "videoed" before a switch to the next channel occurs. 
                //
                // An example of Raw HS data capture with 2 channels and 4 bytes of data each sample:
                // ch0sample1, ch0sample2, ch0sample3, ch1sample1, ch1sample2, ch1sample3
                // This would be deinterleaved by 8 bytes because it is 2 samples of the interleaved channel, and each sample is 4 bytes
                //
                // An example of an HS demuxed channel:
                // [ch0sample1, metadata, ch0sample2, metadata, ch0sample3, metadata]
                // If, for example, a DataCaptureDevice can be configured to capture either 4 channels of 2 bytes of data, OR, 2 channels of 4 bytes of data,
                // (both scenarios have a metadata of 8 bytes per chunk), each from the same resource type, then the hardware will always capture the total
                // sample data into 8 bytes (ie: the hardware will not deinterleave to "fit" into the byte period), so we have to take this into account.


                // aggregate the total byte size of metadata + data for all channels for 1 "sequence"
                var interleavedSize = DeviceDataSourceExtensions.HSAggregateBytesPerSequence(Sequence.Select(ch => ChannelSettings[ch]));

                // calculate the offset of this channel within the sequence
                var numChannelsBeforeStream = Sequence.TakeWhile(ch => ch.ChannelId != channel.ChannelId).Count();
                // The offset counts only channels before the first match of this id. For example,
                // with two channels of 16 bytes each (data plus metadata), the second channel
                // starts at byte 16 and the stride is 32.
                var numBytesBeforeStream = DeviceDataSourceExtensions.HSAggregateBytesPerSequence(Sequence.Select(ch => ChannelSettings[ch]), numChannelsBeforeStream);

                // the element size is the size of one sample of this channel (doubled for complex data)
                var myChannelSettings = ChannelSettings[channel];
                var elementSizeInBytes = myChannelSettings.BytesPerSample;
                if (myChannelSettings.IsComplex)
                {
                    // Complex samples carry two parts, so a 2-byte complex sample takes a 4-byte
                    // element.
                    elementSizeInBytes *= 2;
                }

                // The single stride value applies to every step, so each read moves a whole
                // sequence ahead.
                return new Deinterleaver(numBytesBeforeStream, Enumerable.Repeat(interleavedSize, 1), elementSizeInBytes, rawData);
            }

            // Non HS ChannelCaptureConfiguration stuff has interleave enabled/disabled. Obviously HS has no option to switch off interleaved
            // data so in lieu of that code, we calculate the channel demux'ing by using the per channel sample count.

            // Only use the HS header=4 + metadata=4 byte sizes to evaluate the size/length of all the channels and/or SampleSize bytes, 
            // and DO NOT include them in the demux'ed samples.
            // Remove the metadata bytes
            // The HS hardware demuxes its chunks on non-byte aligned boundaries, hence why the Interleaved property is set to false.
            var channelMetaData = ChannelSettings[channel];


            // calculated the total byte count of channels that appear in the sequence prior to our channel.
            var chOffset = (int) Sequence.TakeWhile(ch => ch.ChannelId != channel.ChannelId).Select(ch => ChannelSettings[ch])
                .HSCalcTotalSampleBytes();

            // calculate the total sample size of just the demuxed data 
            var chTotalDataCount = (int)channelMetaData.SampleCount * channelMetaData.BytesPerSample;
            // The length is SampleCount times BytesPerSample, doubled for complex data. For
            // example, 100 complex samples of 2 bytes each give 400 bytes.
            if (channelMetaData.IsComplex)
            {
                chTotalDataCount *= 2;
            }

            // the HS Hardware will demuxer interleaved data "per chunk" which is not byte aligned. We first need to remove the chunk metadata causing alignment issues
            // to make deinterleaving easier. However, since CircularBuffer doesn't support demuxing based on bit alignment, we let the hardware do the gross deinterleaving, 
            // and we fine tune the demuxing here using simple byte-aligned splitting.
            return new Splitter(chOffset, chTotalDataCount, rawData);
        }

        #endregion
    }
}
