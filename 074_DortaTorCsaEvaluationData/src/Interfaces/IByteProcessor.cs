/*
 * Byte-array data target with a streaming flag and an obsolete Push; the generic form adds a
 * settable Parent.
 */
using System;

namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    public interface IByteProcessor : IDataTarget<byte[]>
    {
        bool IsStreaming { get; set; }

        [Obsolete("Use ProcessData instead.")]
        void Push(byte[] data);
    }

    public interface IByteProcessor<TParent>   : IByteProcessor
    {
        TParent Parent { get; set; }
    }

}
