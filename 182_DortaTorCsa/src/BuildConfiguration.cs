namespace DortaTor.Csa
{
    /// <summary>
    /// Build configuration information.
    /// </summary>
    public enum BuildConfiguration
    {
        /// <summary>
        /// Identifies the build the library was produced from.
        /// </summary>
        Debug,
        ReleaseInternal,
        ReleaseExternal
    }
}
