namespace DortaTor.Csa.PackageManagement
{
    using System;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Plugins;
    using NuGet.Packaging;
    using NuGet.Versioning;

    /// <summary>
    /// Reads the nuspec file of an installed plug-in. A manifest without a valid version takes the
    /// version of its plug-in folder, else 0.0.0, which marks a versionless plug-in.
    /// </summary>
    public class CsaNuspecReader : NuspecReader
    {
        private readonly string folderVersion;

        /// <summary>
        /// Initializes a new instance of the <see cref="CsaNuspecReader"/> class.
        /// </summary>
        /// <param name="nuspecPath">Full path of the nuspec file.</param>
        public CsaNuspecReader(string nuspecPath)
            : base(nuspecPath)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CsaNuspecReader"/> class.
        /// </summary>
        /// <param name="info">Plug-in folder that holds the nuspec file.</param>
        public CsaNuspecReader(INugetPluginFolderInfo info)
            : base(GetNuspecPath(info))
        {
            this.folderVersion = info.Version;
        }

        /// <inheritdoc/>
        public override NuGetVersion GetVersion()
        {
            string version = this.GetMetadataValue("version");
            if (NuGetVersion.TryParse(version, out NuGetVersion result) || NuGetVersion.TryParse(this.folderVersion, out result))
            {
                return result;
            }

            return new NuGetVersion(0, 0, 0);
        }

        private static string GetNuspecPath(INugetPluginFolderInfo info)
        {
            ExceptionHelpers.AssertParameterNotNull(info, nameof(info));
            return info.NuspecPath;
        }
    }
}
