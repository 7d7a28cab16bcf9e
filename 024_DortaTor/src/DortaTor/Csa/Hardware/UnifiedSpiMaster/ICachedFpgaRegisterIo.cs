using System;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster
{
    /// <summary>
    /// Optional interface providing ability to optimize bulk attribute reading 
    /// by using a caching of readings. To take advantage of this functionality
    /// the caching should support disabling such that cache clears will only
    /// be triggered by higher level code
    /// </summary>
    public interface ICachedFpgaRegisterIo : IFpgaRegisterIo
    {
        /// <summary>
        /// true when caching is enabled
        /// </summary>
        bool IsCacheEnabled { get; }

        /// <summary>
        /// true if no cached items on init
        /// </summary>
        bool IsCacheEmpty { get; }

        /// <summary>
        /// Performs the change of the cache mode and returns the local IDisposable
        /// to be called with using to do the clean up/reset of cache state
        /// </summary>
        /// <param name="enabled">the target mode</param>
        /// <returns>the disposable object to cleanup on exit</returns>
        IDisposable WithCache(bool enabled);

        /// <summary>
        /// Empties the cache
        /// </summary>
        void ClearCache();
    }
}
