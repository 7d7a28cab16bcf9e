/*
 * Gives double arrays the weak-reference buffer reuse of BufferProviderBase.
 */
namespace DortaTor.Analysis.Fft
{
    public class DefaultBufferProvider : BufferProviderBase<double>
    {

        public DefaultBufferProvider()
        {
        }
    }
}
