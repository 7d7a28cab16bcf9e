/*
 * Builds a NugetLocalPackagePlugin from a plug-in folder once it has confirmed that the folder
 * holds an extensions file named after the plug-in id and a nuspec. If either is missing, it
 * records a validation error and returns false. Unless the id is a core dependency, every XML file
 * in the folder is schema-checked through the shared PluginXmlCache, and each error or warning is
 * logged as a validation message; these messages never stop the plug-in from being created. A
 * DirectoryNotFoundException is traced and a FileLoadException is reported, and both end in a
 * false result, while other exceptions propagate.
 */
using System;
using System.IO;
using System.Linq;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Validation;

// ReSharper disable once CheckNamespace
namespace DortaTor.Csa.PackageManagement.Plugins
{
  /// <summary>
  ///   Create plug-ins from Csa Nuget packages.
  /// </summary>
  public class NugetPackagePluginFactory : PluginFactoryBase
  {
    private const string ExtensionsExtension = ".extensions.xml";
    private const string AceExtExtension = ".aceext";
    /// <summary>
    /// Shared cache that performs the schema check for each XML file.
    /// </summary>
    private readonly PluginXmlCache xmlCache;

    /// <summary>
    ///   Create NugetPluginFactory.
    /// </summary>
    public NugetPackagePluginFactory(PluginXmlCache xmlCache)
    {
      xmlCache.AssertNotNull(nameof(xmlCache));
      this.xmlCache = xmlCache;
    }

    /// <inheritdoc />
    protected override bool TryCreatePlugin(INugetPluginFolderInfo info, PluginRepository repository, out IPlugin plugin)
    {
      // plugin stays null on every path that returns false.
      plugin = null;
      // Load package
      var pluginId = info.PluginId;
      var extensions = new[] {ExtensionsExtension, AceExtExtension};

      try
      {
        // Takes the first XML path ending in the plug-in id plus either suffix, ignoring case; for
        // example, for id Foo.Bar a path ending in Foo.Bar.aceext matches, and if both kinds
        // exist, the one listed first in XmlFiles wins.
        string extensionsFilePath = info.XmlFiles.FirstOrDefault(f => extensions.Any(ex => f.EndsWith(pluginId + ex, StringComparison.OrdinalIgnoreCase)));

        if (string.IsNullOrEmpty(extensionsFilePath))
        {
          LoadPluginValidationProvider.AddMessage(pluginId, ValidationMessageType.Error, ValidationMessageCode.FileNotFound,
            "Could not find extensions file for " + pluginId + ", version=" + info.Version); // aceext or extensions
          return false;
        }

        if (string.IsNullOrEmpty(info.NuspecPath))
        {
          LoadPluginValidationProvider.AddMessage(pluginId, ValidationMessageType.Error, ValidationMessageCode.FileNotFound,
            "Could not find nuspec file for " + extensionsFilePath + ", version=" + info.Version);
          return false;
        }

        //skip validation for core dependencies

        if (!PluginUtility.IsCoreDependency(pluginId))
        {
          foreach (string file in info.XmlFiles)
          {
            // Problems found here are only recorded as messages; creation continues regardless.
            CheckValidation(info, file);
          }
        }

        plugin = new NugetLocalPackagePlugin(repository, info, extensionsFilePath);
        return true;
      }
      catch(DirectoryNotFoundException e)
      {
        TraceLogger.WriteLine("{0} encountered a 'DirectoryNotFoundException'. Error={1}", nameof(TryCreatePlugin), e);
      }
      catch(FileLoadException e)
      {
        LoadPluginValidationProvider.AddMessage(info.PluginId, ValidationMessageCode.PluginFailedToLoad, e);
      }

      return false;
    }

    private void CheckValidation(INugetPluginFolderInfo info, string file)
    {
      XsdValidator xsd = xmlCache.ValidateXml(file);

      // A null validator leaves nothing to report for this file.
      if (xsd == null)
      {
        return;
      }

      string fileName = Path.GetFileName(file);

      foreach (string error in xsd.Errors)
      {
        LoadPluginValidationProvider.AddMessage(info.PluginId, ValidationMessageType.Error, ValidationMessageCode.InvalidXml, error + " in file " + fileName + ", version=" + info.Version);
      }

      foreach (string warning in xsd.Warnings)
      {
        LoadPluginValidationProvider.AddMessage(info.PluginId, ValidationMessageType.Warning, ValidationMessageCode.InvalidXml, warning + " in file " + fileName + ", version=" + info.Version);
      }
    }
  }
}
