using System;
using System.Linq;

namespace DortaTor.Csa.Package
{
    /// <summary>
    /// The program's own markers in the tags of a package: "AppVersion:1.2.3" names the lowest
    /// application version the plug-in needs, "Obsolete" marks a plug-in no longer maintained and
    /// "ReplacedBy:Board.X" names the plug-in that replaces it. Other tags are ordinary search words.
    /// </summary>
    public class PackageTags
    {
        private const string AppVersionTag = "AppVersion:";
        private const string ObsoleteTag = "Obsolete";
        private const string ReplacedByTag = "ReplacedBy:";

        public PackageTags(string tags)
        {
            this.Tags = tags ?? string.Empty;
            var words = this.Tags.Split(new[] { ' ', ',', ';', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            this.HasObsoleteTag = words.Any(w => w.Equals(ObsoleteTag, StringComparison.OrdinalIgnoreCase));
            this.ReplacementPluginId = words.Where(w => w.StartsWith(ReplacedByTag, StringComparison.OrdinalIgnoreCase))
                                            .Select(w => w.Substring(ReplacedByTag.Length))
                                            .FirstOrDefault() ?? string.Empty;

            Version version = null;
            var appVersion = words.FirstOrDefault(w => w.StartsWith(AppVersionTag, StringComparison.OrdinalIgnoreCase));
            if (appVersion == null || !Version.TryParse(appVersion.Substring(AppVersionTag.Length), out version))
            {
                version = new Version(0, 0);
            }

            this.ApplicationBuildVersion = version;
        }

        /// <summary>
        /// Gets the tags as written in the package.
        /// </summary>
        public string Tags { get; }

        /// <summary>
        /// Gets the lowest application version the package needs (0.0 when the tags name none).
        /// </summary>
        public Version ApplicationBuildVersion { get; }

        public bool HasObsoleteTag { get; }

        public string ReplacementPluginId { get; }

        public override string ToString() => this.Tags;
    }
}
