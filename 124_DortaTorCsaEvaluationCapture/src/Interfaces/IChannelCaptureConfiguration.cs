using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Capture.Interfaces
{
    /// <summary>
    /// Interface that represents a channel configuration and capture mode
    /// </summary>
    public interface IChannelCaptureConfiguration
    {
        /// <summary>
        /// Gets or sets a flag indicating if data should be interleaved or not
        /// </summary>
        bool Interleaved { get; set; }

        /// <summary>
        /// Gets the channel sequence.
        /// </summary>
        IEnumerable<DeviceDataSource> ChannelSequence { get; set; }

        /// <summary>
        /// Gets the channel sequence.
        /// </summary>
        IEnumerable<int> ChannelSequenceById { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if streaming is desired or not
        /// </summary>
        bool UseStreaming { get; set; }

        /// <summary>
        /// Gets or sets the streaming buffer size
        /// </summary>
        int StreamingBufferByteSize { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if parallel capture should be used.
        /// </summary>
        bool UseParallelCapture { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if only global capture parameters will be used.
        /// Enabling this can significantly improve the performance of the capture.
        /// </summary>
        bool UseGlobalCaptureParameters { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if sequence should be automatically
        /// determined (will be only correct for non-interleaved data)
        /// </summary>
        bool AutoSequence { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if demuxer should be bypassed when importing data.
        /// This is useful for high speed converter implementations as it may avoid expensive processing
        /// (IP reading for instance), if only raw data capture is required.
        /// </summary>
        bool BypassDemuxer { get; set; }
    }
}
