/*
 * Base for memory drivers that move blocks between host arrays or streams and the FPGA, passing
 * the parallel command fixed at construction to every transfer. Subclasses implement Configure to
 * set the start address and mode, and the read and write methods then call the IFpga transfer
 * functions directly. Word size and minimum block size default to 4 and 512 bytes, and subclasses
 * may change them.
 */
using System;
using System.IO;

using DortaTor.Csa.Hardware.UnifiedSpiMaster;

using sdpApi1.Peripherals;


namespace DortaTor.Csa.Hardware.SdpSupport.UnifiedSpiMaster
{
    public abstract class SdpFpgaMemoryIoBase: IFpgaMemoryIo
    {
        private readonly int parallelCommand;

        protected SdpFpgaMemoryIoBase(IFpga sdpFpga, int parallelCommand)
        {
            sdpFpga.AssertNotNull(nameof(sdpFpga));
            this.SdpFpga = sdpFpga;
            this.parallelCommand = parallelCommand;
        }

        protected IFpga SdpFpga { get; }

        public int BytesPerWord { get; protected set; } = 4;

        public int MinBlockByteSize { get; protected set; } = 512;


        public abstract void Configure(long address, bool autoIncrement);


        public virtual void ReadTo<T>(T[] target, long targetIndex, long readLength) where T : struct
        {
            target.AssertNotNull(nameof(target));
            // The upper bound uses Math.Max so that an empty array still accepts index 0.
            targetIndex.AssertInRange(0, Math.Max(0L, target.Length - 1L), nameof(targetIndex));
            // The length is capped at int.MaxValue because the array overload takes an int count.
            // A read at a nonzero targetIndex goes through a temporary buffer and is copied into place.
            readLength.AssertInRange(0, Math.Min(target.Length - targetIndex, int.MaxValue), nameof(readLength));

            // At index 0 the data is read straight into the caller's array with no copy.
            if (targetIndex == 0)
            {
                this.SdpFpga.fpgaReadTo((int) readLength, target, parallelCommand);
            }
            else
            {
                // Example: for a target of length 10, targetIndex 3 and readLength 7, seven
                // elements are read into a new buffer and copied to target[3] through target[9].
                var buffer = new T[readLength];
                this.SdpFpga.fpgaReadTo((int) readLength, buffer, parallelCommand);
                Array.Copy(buffer, 0, target, targetIndex, readLength);
            }
        }

        public virtual void ReadTo(Stream target, long readLength)
        {
            target.AssertNotNull(nameof(target));
            // Stream reads need a length above zero, unlike array reads, which accept zero.
            readLength.AssertGreaterThan(0, nameof(readLength));

            this.SdpFpga.fpgaReadTo(readLength, target, parallelCommand);
        }

        public virtual void Write<T>(T[] source, long sourceIndex, long length) where T : struct
        {
            source.AssertNotNull(nameof(source));
            sourceIndex.AssertInRange(0, Math.Max(0L, source.Length - 1L), nameof(sourceIndex));
            // The length may not run past the end of the array: with 10 elements and index 0 it
            // can be at most 10.
            length.AssertInRange(0, source.Length - sourceIndex, nameof(length));

            if (sourceIndex != 0 || length != source.Length)
                throw new NotImplementedException();

            this.SdpFpga.fpgaWriteFrom(source, parallelCommand);
        }

        public virtual void Write(Stream source, long length)
        {
            source.AssertNotNull(nameof(source));
            // Capped at int.MaxValue even though a long is passed on to the write call.
            length.AssertInRange(0, int.MaxValue, nameof(length));

            this.SdpFpga.fpgaWriteFrom(length, source, parallelCommand);
        }
    }
}
