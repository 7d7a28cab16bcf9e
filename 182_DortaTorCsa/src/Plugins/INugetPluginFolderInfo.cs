namespace DortaTor.Csa.Plugins
{
    /// <summary>
    /// Interface that defines the structure of a nuget package used
    /// as a plugin (either an ACE plugin or an InfraSys plugin).
    /// </summary>
    public interface INugetPluginFolderInfo : IPluginFolderInfo
    {
        /// <summary>
        /// Gets the path of the nuspec file in this nuget package.
        /// </summary>
        string NuspecPath { get; }

        /// <summary>
        /// Gets the version of this nuget package.
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Gets whether or not this nuget package is a prerelease version.
        /// </summary>
        bool IsPrerelease { get; }
    }
}
