/*
 * Builds a plugin from an installed NuGet package folder. The folder's version is parsed, and an
 * "<id>.extensions.xml" file is looked for in the folder's content subfolder and then in the
 * folder itself. A NugetLocalPackagePlugin is returned only when that file and a nuspec path are
 * both present. A missing extensions file or a FileLoadException becomes a validation message,
 * while a DirectoryNotFoundException is only traced. For ids that are not core dependencies, each
 * XML file in the folder is first validated through the shared PluginXmlCache.
 */
using System;
using System.IO;
using System.Linq;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Plugins.Nuspec;
using DortaTor.Csa.Validation;
using NuGet;

namespace DortaTor.Csa.Plugins
{
    public class NugetPackagePluginFactory : PluginFactoryBase
    {
        #region Constructors

        public NugetPackagePluginFactory(PluginXmlCache xmlCache)
        {
            xmlCache.AssertNotNull("xmlCache");
            this.xmlCache = xmlCache;
            // The same cache instance is handed to the NuspecLoader.
            nuspecLoader = new NuspecLoader(xmlCache);
        }

        #endregion

        #region Methods

        protected override bool TryCreatePlugin(INugetPluginFolderInfo info, PluginRepository repository, out IPlugin plugin)
        {
            var id = info.PluginId;
            // Parsing happens outside the try, so an unparsable version string is not handled by
            // the catch blocks below and reaches the caller.
            var version = SemanticVersion.Parse(info.Version);

            try
            {
                var nuspecPath = info.NuspecPath;
                // For id "Foo" in folder "C:\p\Foo", this gives
                // "C:\p\Foo\content\Foo.extensions.xml".
                var directory = Path.Combine(info.Folder, @"content\");
                var extensionPath = Path.Combine(directory, id + "." + ExtensionsExtension);

                // The match is made case-insensitively against the folder's listed XML files, not
                // against the disk.
                if (!info.XmlFiles.Any(f => f.EqualsIgnoreCase(extensionPath)))
                {
                    directory = info.Folder;
                    extensionPath = Path.Combine(directory, id + "." + ExtensionsExtension);

                    if (!info.XmlFiles.Any(f => f.EqualsIgnoreCase(extensionPath)))
                    {
                        LoadPluginValidationProvider.AddMessage(id, ValidationMessageType.Error, ValidationMessageCode.FileNotFound,
                            $"Could not find extensions file {extensionPath}, version={info.Version}");

                        // Clearing both values makes the check below fail, so control falls
                        // through to returning false.
                        extensionPath = string.Empty;
                        directory = string.Empty;
                    }
                }

                // An empty nuspec path also leads to false, but without a validation message.
                if (!string.IsNullOrEmpty(directory) && !string.IsNullOrEmpty(nuspecPath) && !string.IsNullOrEmpty(extensionPath))
                {
                    if (!id.IsCoreDependency())
                    {
                        foreach (var file in info.XmlFiles)
                        {
                            CheckValidation(info, file);
                        }
                    }

                    // The plugin receives the repository, the nuspec path, the parsed version, the
                    // chosen extensions path and the folder info.
                    plugin = new NugetLocalPackagePlugin(repository, nuspecPath, version, extensionPath, info);

                    return true;
                }
            }
            catch (DirectoryNotFoundException exception)
            {
                TraceLogger.WriteLine("NugetPackagePluginFactory.TryCreatePlugin() encountered a 'DirectoryNotFoundException'. Error=" + exception);
            }
            catch (FileLoadException exception)
            {
                LoadPluginValidationProvider.AddMessage(info.PluginId, ValidationMessageCode.DeserializationError, exception);
            }

            // The not-found case and both caught exceptions all end here.
            plugin = null;

            return false;
        }

        private void CheckValidation(INugetPluginFolderInfo info, string file)
        {
            // A null validator means there is nothing to report for this file.
            var validator = xmlCache.ValidateXml(file);

            if (validator == null)
            {
                return;
            }

            var filename = Path.GetFileName(file);

            // Each error becomes an Error message and each warning a Warning message, naming only
            // the file name and the version.
            foreach (var error in validator.Errors)
            {
                LoadPluginValidationProvider.AddMessage(info.PluginId, ValidationMessageType.Error, ValidationMessageCode.InvalidXml,
                    $"{error} in file {filename}, version={info.Version}");
            }

            foreach (var warning in validator.Warnings)
            {
                LoadPluginValidationProvider.AddMessage(info.PluginId, ValidationMessageType.Warning, ValidationMessageCode.InvalidXml,
                    $"{warning} in file {filename}, version={info.Version}");
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// This is appended after "&lt;id&gt;." to form names such as "Foo.extensions.xml".
        /// </summary>
        private const string ExtensionsExtension = "extensions.xml";
        private readonly PluginXmlCache xmlCache;
        private readonly NuspecLoader nuspecLoader;

        #endregion
    }
}
