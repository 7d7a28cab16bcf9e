/*
 * Exposes a byte count and copies data into a byte array or a stream.
 */
using System.IO;

// ReSharper disable CheckNamespace
namespace DortaTor.Csa.Evaluation.Data
{
    public interface IDemuxer
    {
        long ByteCount { get; }

        void GetData(byte[] demuxed);

        void GetData(Stream demuxed);
    }
}
