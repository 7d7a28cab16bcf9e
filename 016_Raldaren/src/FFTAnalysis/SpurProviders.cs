namespace FFTAnalysis
{
    /// <summary>
    /// gives a few common spur providers in a convenient static container
    /// </summary>
    public class SpurProviders
    {
        /// <returns>
        /// Get a HarmonicBandProvider for your <typeparamref name="T"/>
        /// </returns>
        /// <typeparam name="T">the type with which you're planning to use this band provider</typeparam>
        /// <seealso cref="HarmonicBandProvider{T}"/>
        public static ISpurProvider<T> HarmonicBands<T>() where T : IHasSpurs { return new HarmonicBandProvider<T>(6); }
    }
}
