namespace DortaTor.Csa.ApplicationUpdates
{
    /// <summary>
    /// Interface class to share application-specific settings when checking for updates on the application.
    /// </summary>
    public interface IUpdaterSettings
    {
        /// <summary>
        /// Gets or sets a value that indicates whether not to check for updates at startup for the application.
        /// </summary>
        bool DoNotCheckForUpdateAtStartup { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether not to check for hotfix packages for the application.
        /// </summary>
        bool DoNotCheckForHotfix { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether not to check for release candidate packages for the application.
        /// </summary>
        bool DoNotCheckForRc { get; set; }
    }
}
