using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.UI;
using Hardware.IIOSupport.InfoClasses;
using System;
using System.Linq;
using System.Threading.Tasks;
using DortaTor.Csa.Transactions;
using Logger = DortaTor.Csa.Logging.TraceLogger;

namespace Hardware.IIOSupport.Protocol
{
    /// <summary>
    /// Initiate the hardware's capture process.  The hardware must be set up to use the capture process before hand.
    /// This includes setting up channels and capturing configurations.
    /// </summary>
    [ContextName("RunDataCaptureHandler")]
    public class RunDataCaptureHandler : IIOHandlerBase, ITransactionResult<byte[]>
    {
        /// <summary>
        /// Assigned in OnLocked from the active context, so MaxBufferSize and the capture read it
        /// only after validation has run.
        /// </summary>
        private IDataCaptureDevice captureChip;

        /// <summary>
        /// The maximum number of bytes to capture at a time.
        /// </summary>
        public uint MaxBufferSize
        {
            get
            {
                // The node can cap the per-buffer sample count through its "maxbuffersize" virtual
                // parameter.
                var parameter = captureChip.Parameters.FindVirtualParameter<int>("maxbuffersize");

                // If there is no max size for a capture specified by the node, use the default max size which should
                // suffice for most captures
                return parameter == null ? Definitions.DefaultMaxCaptureBytes : (uint)parameter.Data;
            }
        }

        /// <summary>
        /// The RALDAREN device used to run the transaction.
        /// </summary>
        public InfoClasses.IIODevice Device { get; set; }

        /// <summary>
        /// The Name of the device as it will appear in the IIO context.
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// The amount of data to capture in bytes
        /// </summary>
        public uint CaptureSizeBytes { get; set; }

        /// <summary>
        /// Whether or not to use a circular buffer on the IIO buffer.
        /// </summary>
        public bool CircularBuffer { get; set; }

        /// <summary>
        /// The number of bytes expected per sample.
        /// </summary>
        public uint BytesPerSample { get; set; }

        /// <summary>
        /// Boolean flag to specify whether or not the raw data should be returned (no scaling)
        /// </summary>
        public bool RawRead { get; set; }

        /// <summary>
        /// Specifies whether or not to use the enabled channel's drivers.  Setting this to false will leave all
        /// other channels enabled
        /// </summary>
        public bool UseChannelDrivers { get; set; }

        /// <summary>
        /// The captured data.
        /// </summary>
        public byte[] Result { get; set; }

        /// <summary>
        /// The validation routine.
        /// </summary>
        protected override void OnLocked()
        {
            base.OnLocked();

            // The active context must also be a capture device; the cast yields null otherwise and
            // the assertion then fails.
            captureChip = Context as IDataCaptureDevice;
            captureChip.AssertNotNull(nameof(captureChip));

            // Both sizes must be nonzero because the sample count per channel divides by
            // BytesPerSample.
            CaptureSizeBytes.AssertGreaterThan(0u, nameof(CaptureSizeBytes));
            BytesPerSample.AssertGreaterThan(0u, nameof(BytesPerSample));

            if (Device == null)
            {
                DeviceName.AssertNotNullOrEmpty(nameof(DeviceName));
                Device = GetDevice(DeviceName);
            }

            Device.AssertNotNull(nameof(Device));
        }

        /// <summary>
        /// The capture routine.  Once the buffer is created on the IIO device, keep refilling it and reading
        /// the channel data until the requested number of samples per channel has been read.
        /// </summary>
        protected override void DoProtocolOperation()
        {
            // Channel ids from the capture settings are matched against each IIO channel's
            // position in Device.Channels, so both lists must share the same ordering.
            var enabledChannelIndexes = captureChip.Channels.Where(ch => ch.CaptureSettings.IsEnabled)
                                                    .Select(ch => ch.ChannelId)
                                                    .ToList();
            // Create lists to capture all data
            var capturePerChannel = Device.Channels.Where((ch, index) => enabledChannelIndexes.Contains(index))
                                                                  .Select(ch => (ch, new System.Collections.Generic.List<byte>()))
                                                                  .ToList();

            // With channel drivers, only the selected channels stay enabled so the buffer holds
            // just their samples; otherwise every channel is turned on.
            if (UseChannelDrivers)
            {
                Device.Channels.Except(capturePerChannel.Select(c => c.ch)).ForEach(ch => ch.Disable());
                capturePerChannel.ForEach(ch => ch.ch.Enable());
            }
            else
            {
                Device.Channels.ForEach(ch => ch.Enable());
            }

            // Integer division drops any remainder. For example, 1000 bytes at 2 bytes per sample
            // across 3 channels gives 166 samples per channel. If no channel is enabled, the count
            // is zero and the division throws.
            uint sampleCountPerChannel = (uint)(CaptureSizeBytes / BytesPerSample / capturePerChannel.Count());

            // If the sample count per channel is bigger than the max, getting it all in a single buffer will fail.
            // Instead create a buffer with the max size and set the return data accordingly
            uint bufferSize = sampleCountPerChannel > MaxBufferSize ? MaxBufferSize : sampleCountPerChannel;
            // This placeholder is replaced by the concatenated channel data, whose length can be
            // less than CaptureSizeBytes after rounding.
            byte[] capture = new byte[CaptureSizeBytes];

            Task captureTask = null;

            try
            {
                captureTask = Task.Run(() =>
                {
                    // Create the IIO buffer
                    iio.IOBuffer iioBuffer = Device.GetCaptureBuffer(bufferSize, CircularBuffer);

                    // The counter is a sample count despite its name. Each refill lowers it by
                    // MaxBufferSize, so a request of 2.5 buffers takes three refills.
                    for (long capturedBytes = sampleCountPerChannel; capturedBytes > 0; capturedBytes -= MaxBufferSize)
                    {
                        // Each refill overwrites the buffer, so every enabled channel is read
                        // before the next refill.
                        Device.RefillBuffer();

                        // For each channel, read the data from the buffer and store it
                        capturePerChannel.ForEach(ch => ch.Item2.AddRange(ch.ch.Read(iioBuffer, RawRead)));
                    }

                    // At this point, the full capture has been read.  So re-map the channel data and convert to byte[] to be
                    // set as the final capture
                    capture = capturePerChannel.SelectMany(ch => ch.Item2.Take(Convert.ToInt32(sampleCountPerChannel * BytesPerSample))).ToArray();
                });

                // Wait for it to return.  The timeout is controlled by the transaction that calls this handler, so no need
                // to worry about that here.  Just wait for it to complete
                captureTask.NonBlockingWait();
            }
            catch(Exception e)
            {
                // If this is a IIO time out thrown by the API, turn it into something more meaningful
                if (e.InnerException.Message.Contains("-110"))
                {
                    // The "-110" code in the inner message is mapped to a TimeoutException.
                    throw new TimeoutException($"Capture failed due to IIO timeout exception");
                }
                // If there was an issue with the capture task, thrown that as a more meaningful exception
                else if (captureTask?.Exception != null)
                {
                    throw new OperationCanceledException($"Operation ended prematurely due to {captureTask.Exception}");
                }

                throw new InvalidOperationException($"Capture failed due to {e}");
            }

            // Channels appear one after another in the result, each trimmed to
            // sampleCountPerChannel * BytesPerSample bytes, not interleaved per sample.
            Result = capture;
        }
    }
}
