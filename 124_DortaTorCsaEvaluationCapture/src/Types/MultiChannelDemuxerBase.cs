using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Interfaces;

namespace DortaTor.Csa.Evaluation.Capture.Types
{
    /// <summary>
    /// Base of the capture demuxers: a byte processor that splits each raw capture buffer of the parent
    /// device into the data of its enabled channels and hands each part to its channel.
    /// </summary>
    public abstract class MultiChannelDemuxerBase : ByteProcessorBase, IByteProcessor<IDataCaptureDevice>
    {
        protected MultiChannelDemuxerBase(IDataCaptureDevice parent)
        {
            parent.AssertNotNull(nameof(parent));
            Parent = parent;
        }

        public IDataCaptureDevice Parent
        {
            get
            {
                lock (LockObject)
                {
                    return ((IByteProcessor<object>)this).Parent as IDataCaptureDevice;
                }
            }
            set
            {
                lock (LockObject)
                {
                    ((IByteProcessor<object>)this).Parent = value;
                }
            }
        }

        /// <summary>
        /// Gets the channels that receive data from the current push.
        /// </summary>
        protected abstract IEnumerable<DeviceDataSource> EnabledChannels { get; }

        /// <summary>
        /// Copies the bytes of <paramref name="channel"/> out of <paramref name="rawData"/>.
        /// </summary>
        protected abstract byte[] GetRawChannelData(DeviceDataSource channel, byte[] rawData);

        /// <summary>
        /// Gets a demuxer that reads the bytes of <paramref name="channel"/> out of <paramref name="rawData"/> on demand.
        /// </summary>
        protected abstract IDemuxer GetLazyRawChannelData(DeviceDataSource channel, byte[] rawData);

        protected override void DoProcessData(byte[] data)
        {
            OnPushDataRequest();
            try
            {
                foreach (var channel in EnabledChannels.ToList())
                {
                    channel.ProcessData(GetLazyRawChannelData(channel, data));
                }
            }
            finally
            {
                OnPushDataCompleted();
            }
        }

        /// <summary>
        /// Called before a raw buffer is split.
        /// </summary>
        protected virtual void OnPushDataRequest()
        {
        }

        /// <summary>
        /// Called after a raw buffer has been split.
        /// </summary>
        protected virtual void OnPushDataCompleted()
        {
        }
    }
}
