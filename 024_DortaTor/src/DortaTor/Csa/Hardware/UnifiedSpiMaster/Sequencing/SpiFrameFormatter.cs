/*
 * Turns frames into their 16-byte form by handing any SpiFrameBase-derived frame to its own CopyTo
 * or WriteTo. Any other ISpiFrame implementation is rejected with ArgumentException.
 */
using System;
using System.IO;
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Interfaces.Sequencing;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Sequencing
{
    public class SpiFrameFormatter : ISpiFrameFormatter
    {
        public virtual int CalcByteCount(ISpiFrame frame)
        {
            frame.AssertNotNull(nameof(frame));

            // Every frame derived from SpiFrameBase has the same fixed size, whatever its phases
            // hold.
            if (frame is SpiFrameBase) { return SpiFrameBase.FrameByteCount; }

            throw new ArgumentException("Unsupported Frame implementation", nameof(frame));
        }

        public virtual void ToBytes(ISpiFrame frame, Byte[] target, long offset, out int byteCount)
        {
            frame.AssertNotNull(nameof(frame));
            target.AssertNotNull(nameof(target));

            if (frame is SpiFrameBase frameBase)
            {
                // byteCount is set before CopyTo, which can still throw if the target has no room
                // for 16 bytes from offset.
                byteCount = SpiFrameBase.FrameByteCount;
                frameBase.CopyTo(target, offset);

                return;
            }

            throw new ArgumentException("Unsupported Frame implementation", nameof(frame));
        }

        public virtual void WriteTo(ISpiFrame frame, Stream target)
        {
            frame.AssertNotNull(nameof(frame));
            target.AssertNotNull(nameof(target));

            if (frame is SpiFrameBase frameBase)
            {
                frameBase.WriteTo(target);

                return;
            }

            throw new ArgumentException("Unsupported Frame implementation", nameof(frame));
        }
    }
}
