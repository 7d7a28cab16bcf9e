/*
 * Contract shared by DataChunker and FileChunker: Init, then repeated GetChunk, then Close.
 */
namespace DortaTor.IXNEBEX.EvalBoard.JESD204B1.VectorChunker {
    public interface IVectorChunker {
        void Init(int chunkSize, int numSamplesExtend);
        void Close();
        double[] GetChunk();
        int ChunkSize { get; }
        int NumSamples { get; }
        int NumSamplesRead { get; }
        int NumSamplesExtend { get; }
    }
}
