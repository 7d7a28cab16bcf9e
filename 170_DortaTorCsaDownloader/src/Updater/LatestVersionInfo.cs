using System;
using System.IO;
using System.Linq;

namespace DortaTor.Csa.Downloader.Updater
{
    /// <summary>
    /// Encapsulates data related to the latest available application version.
    /// Represents a latest_version.ini file.
    /// </summary>
    internal class LatestVersionInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LatestVersionInfo"/> class.
        /// <param name="infoPath">The path to the latest_version.ini file.</param>
        /// </summary>
        public LatestVersionInfo(string infoPath)
        {
            var section = Environment.Is64BitProcess ? "[x64]" : "[x86]";

            string[] lines;
            try
            {
                lines = File.ReadAllLines(infoPath)
                    .SkipWhile(x => !x.EqualsIgnoreCase(section))
                    .Skip(1)
                    .TakeWhile(x => !x.StartsWith("[", StringComparison.OrdinalIgnoreCase))
                    .ToArray();
            }
            catch (Exception ex)
            {
                throw new IOException($"Error reading file {infoPath}", ex);
            }

            var latest = GetValue(lines, "Latest");

            Version latestV;
            if (!Version.TryParse(latest, out latestV))
            {
                throw new InvalidDataException($"Version value {latest} is not valid for section {section}");
            }

            // Ignore the revision number
            Version = new Version(latestV.Major, latestV.Minor, Math.Max(latestV.Build, 0));
            FullInstallFileName = GetValue(lines, "Full");
            MinimalInstallFileName = GetValue(lines, "Minimal");

            if (!string.IsNullOrEmpty(MinimalInstallFileName))
            {
                PreferredInstallFileName = MinimalInstallFileName;
            }
            else if (!string.IsNullOrEmpty(FullInstallFileName))
            {
                PreferredInstallFileName = FullInstallFileName;
            }
            else
            {
                throw new InvalidDataException($"No value for Full or Minimal found for section {section}");
            }
        }

        /// <summary>
        /// Gets the latest application version.
        /// </summary>
        public Version Version { get; }

        /// <summary>
        /// Gets the name of the latest full install file
        /// </summary>
        public string FullInstallFileName { get; }

        /// <summary>
        /// Gets the name of the latest minimal install file.
        /// </summary>
        public string MinimalInstallFileName { get; }

        /// <summary>
        /// Gets the preferred install file
        /// </summary>
        public string PreferredInstallFileName { get; }

        /// <summary>
        /// Gets the value for the specified name in the specified lines collection.
        /// </summary>
        /// <param name="lines">The lines to search.</param>
        /// <param name="name">The name to search for.</param>
        private static string GetValue(string[] lines, string name)
        {
            var values = lines
                .FirstOrDefault(x => x.StartsWithOrdinal(name, true))?
                .Split('=');

            if (values == null || values.Length <= 1)
            {
                return string.Empty;
            }

            return values[1].Trim();
        }
    }
}
