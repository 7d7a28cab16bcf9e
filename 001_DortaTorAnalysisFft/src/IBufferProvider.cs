/*
 * Contract for handing out arrays of a value type by size and taking them back afterwards.
 */
namespace DortaTor.Analysis.Fft
{
    public interface IBufferProvider<T> 
    where T : struct
    {
        T[] GetBuffer(int size, bool clean);
        void ReleaseBuffer(T[] buffer);
    }
}
