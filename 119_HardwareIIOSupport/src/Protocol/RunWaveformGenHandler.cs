/*
 * Pushes a prepared sample buffer through an IIO device, with the device's enabled channels set to
 * match the channels enabled on the data capture context. OnLocked requires the Context to be a
 * data capture device and resolves Device by name unless one was assigned. The buffer work runs on
 * a background task awaited with NonBlockingWait. Failures are mapped to timeout, cancellation or
 * invalid-operation exceptions.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI;

using Hardware.IIOSupport.InfoClasses;

namespace Hardware.IIOSupport.Protocol
{
    [ContextName("RunWaveformGenHandler")]
    public class RunWaveformGenHandler : IIOHandlerBase, ITransaction
    {
        private IDataCaptureDevice captureChip;

        public bool CircularBuffer { get; set; } = true;

        public IIODevice Device { get; set; }

        public string DeviceName { get; set; }

        public int BytesPerSample { get; set; }

        public byte[] BufferData { get; set; }

        protected override void OnLocked()
        {
            base.OnLocked();

            this.captureChip = this.Context as IDataCaptureDevice;
            this.captureChip.AssertNotNull("captureChip");

            if (this.Device == null)
            {
                this.DeviceName.AssertNotNullOrEmpty("captureChip");
                this.Device = this.GetDevice(this.DeviceName);
            }

            this.Device.AssertNotNull("Device");

        }

        protected override void DoProtocolOperation()
        {
            Task task = null;

            try
            {
                var enabledChannelIndexes = this.captureChip.Channels
                    .Where(ch => ch.CaptureSettings.IsEnabled)
                    .Select(ch => ch.ChannelId)
                    .ToList();

                // Channels are matched by position: the device channel at index i is enabled when
                // some enabled capture channel has ChannelId i; for example, enabled ids 0 and 2
                // turn on the first and third device channels.
                var channelsToEnable = this.Device.Channels
                    .Where((ch, index) => enabledChannelIndexes.Contains(index));

                // Disable channels which are not enabled in ACE
                this.Device.Channels
                    .Except(channelsToEnable)
                    .ForEach(ch => ch.Disable());

                channelsToEnable.ForEach(ch => ch.Enable());

                task = Task.Run(() =>
                {
                    var bufferData = this.BufferData;
                    // Gives the samples per channel as total bytes divided by bytes per sample and
                    // by the enabled channel count; for example, 4096 bytes, 2 bytes per sample
                    // and 2 channels give 1024. A zero BytesPerSample or no enabled channels
                    // raises DivideByZeroException inside the task.
                    uint bufferSize = (uint)(this.BufferData.Length / this.BytesPerSample / enabledChannelIndexes.Count());
                    this.Device.GetCaptureBuffer(bufferSize, this.CircularBuffer, bufferData);
                    this.Device.PushBuffer();
                });

                task.NonBlockingWait();
            }
            catch (Exception e)
            {
                // Checked first: an inner exception whose message contains -110 becomes a
                // TimeoutException, which does not keep the original exception.
                if (e.InnerException?.Message.Contains("-110") == true)
                {
                    throw new TimeoutException("Capture failed due to timeout exception");
                }
                else if (task?.IsFaulted == true)
                {
                    // Other failures of the task itself are reported as cancellation carrying the
                    // task's exception text; anything else, for example an error during channel
                    // setup, becomes InvalidOperationException.
                    throw new OperationCanceledException($"Operation ended prematurely due to {task.Exception}");
                }

                throw new InvalidOperationException($"Capture failed due to {e}");
            }
        }
    }
}
