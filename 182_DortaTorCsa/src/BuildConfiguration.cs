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
        ReleaseExternal,

        // The names the main window and the usage logging read: a developer's own build, and an internal release.
        Development,
        Internal = ReleaseInternal,

        // The public release, as the application updater names it.
        Public = ReleaseExternal
    }
}
