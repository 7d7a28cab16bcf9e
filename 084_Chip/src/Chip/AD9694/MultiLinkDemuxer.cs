using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Capture.Standard;
using System;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Evaluation.Wizard;
using Support.PluginExtensions;

namespace Chip.AD9694
{
    internal class MultiLinkDemuxer : IByteProcessor
    {
        IDataCaptureDevice parent;

        public MultiLinkDemuxer(IDataCaptureDevice parent)
        {
            this.parent = parent;
        }

        public bool IsStreaming { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public event EventHandler<DataChangeEventArgs> DataProcessChange;

        /// <summary>
        ///  Process data per sub-device for each complete set of links
        /// </summary>
        /// <param name="data"></param>
        public void ProcessData(byte[] data)
        {
            //make sure each channel is MultiJesd204XDataSource
            if (parent.ChannelConfiguration.ChannelSequence.Any(c=>!(c is MultiJesd204XDataSource)))
            {
                // Every channel is cast to MultiJesd204XDataSource below to read its LinkId, so a
                // single channel of another type would make that cast fail partway through a
                // capture; checking up front fails before any link is processed.
                throw new InvalidOperationException("All channels must be of type MultiJesd204XDataSource");
            }

            //groups channels by their link id because more than two links implies
            //channels needs to be demuxed per jesd link
            var channelGroupsPerLink = from ch in parent.ChannelConfiguration.ChannelSequence.Select(ch => (MultiJesd204XDataSource)ch) group ch by ch.LinkId;

            // Fixed at two channels per link; the deinterleaver offset and sample count both scale
            // by this value.
            int channelsPerSubDevice = 2;
            //total number of sample interleaves across the full jesd interface
            //Ex. 2 subdevices each with 2 channels
            // [L0:S0, L0:S1, L1:S0, L1:S1]
            int sampleCount = channelGroupsPerLink.Count() * channelsPerSubDevice;

            //create a sample array for each sub-device used to reconstruct the values.
            //Ex. 2 subdevices each w/ 2 channels
            //[L:S0, 0 ,1], [L:S1, 0, 1]
            int[] strides = Enumerable.Repeat(sampleCount, 1).ToArray();

            // The grouping query is deferred, so each enumeration here and in Count() reruns the
            // Select and GroupBy over the channel sequence.
            foreach (var channelGroup in channelGroupsPerLink)
            {
                try
                {
                    //all channels per link share a single fpga master
                    //All other calls besides ProcessData are redirected to the parent
                    //such as requesting zig zag
                    StandardMultiChannelDemuxer stdDemux = new StandardMultiChannelDemuxer(new SingleLinkDevice(parent, channelGroup));

                    // One deinterleaver and buffer per link, each starting at LinkId * 2; with
                    // links 0 and 1 the starting offsets are 0 and 2.
                    foreach (var channel in channelGroup.Take(1))
                    {
                        //create a single deinterleaver for the current link
                        //Link0 [0,1] and Link1 [2,3] 
                        //each link adds samplecount i.e. (0 * 2) + {0, 1} then (1 * 2) + {0, 1}
                        //these strides only take into account the sub-device index, the actual strides keep the address intact and skip 64 byte segments
                        Deinterleaver deinter = new Deinterleaver(channel.LinkId * channelsPerSubDevice, strides, channelsPerSubDevice, data);

                        // Starts null each iteration, so AllocateLargeArray has no earlier buffer
                        // to reuse within this loop.
                        byte[] subDevice = null;

                        //to avoid unnecessary allocations unless needed only expand the buffer
                        subDevice = subDevice.AllocateLargeArray(deinter.ByteCount);
                        // The buffer is sized from deinter.ByteCount just above, so GetData fills
                        // exactly what was allocated.
                        deinter.GetData(subDevice);

                        //send 
                        stdDemux.ProcessData(subDevice);
                    }
                }
                catch (AggregateException ex)
                {
                    TraceLogger.WriteLine("Exception while Demuxing Channels: \n" + ex.ToString());
                    // Only the first inner exception is rethrown, and any others survive only in
                    // the trace log line above; rethrowing it this way also replaces its original
                    // stack trace.
                    throw ex.InnerExceptions.First(); //peek into the aggregate exception to ensure the exception is more specific
                }
            }
        }

        /// <summary>
        /// Untyped entry point; a null is rejected by the assertion, while any non-byte[] object
        /// fails at the cast with InvalidCastException.
        /// </summary>
        public void ProcessData(object data)
        {
            //validate expected data type
            data.AssertNotNull(nameof(data));
            ProcessData((byte[])data);
        }

        public void Push(byte[] data)
        {
            // This processor only handles whole captures through ProcessData; streaming pushes are
            // refused.
            throw new NotSupportedException();
        }
    }
}
