/*
 * Byte processor bound to a capture device that accepts each data block and discards it without
 * reading it.
 */
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Interfaces;

namespace DortaTor.Csa.Evaluation.Capture
{
    public class NullByteProcessor : ByteProcessorBase, IByteProcessor<IDataCaptureDevice>
    {
        public NullByteProcessor(IDataCaptureDevice parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Stored through the base object-typed IByteProcessor Parent under LockObject; reading
        /// yields null if the stored value is not an IDataCaptureDevice.
        /// </summary>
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
        /// Empty body, so bytes passed to ProcessData are dropped.
        /// </summary>
        protected override void DoProcessData(byte[] data)
        {
        }

    }
}
