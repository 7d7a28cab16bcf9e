namespace DortaTor.Csa.Numerics
{
    /// <summary>
    /// Class interface to provide object types with access to a big buffer cache instance.
    /// </summary>
    /// <typeparam name="T">A primitive type.</typeparam>
    public interface IBigBufferCacheProvider<T> where T : struct
    {
        /// <summary>
        /// BigBufferCache instance.
        /// </summary>
        BigBufferCache<T> Cache { get; }
    }
}
