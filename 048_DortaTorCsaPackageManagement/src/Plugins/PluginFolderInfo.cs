using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DortaTor.Csa.Plugins;
using NuGet.Frameworks;
using NuGet.Versioning;

// ReSharper disable once CheckNamespace
namespace DortaTor.Csa.PackageManagement.Plugins
{
  /// <summary>
  ///   Provides information about all plug-in folders store in a parent folder.
  /// </summary>
  public class PluginFolderInfo : INugetPluginFolderInfo
  {
    /// <summary>
    /// Has no leading dot; the search pattern adds it.
    /// </summary>
    private const string NuspecExtension = "nuspec";
    private bool isDebug;
    private DirectoryInfo folderInfo;
    private string nuspecPath;
    private IEnumerable<string> xmlFiles;
    private IEnumerable<string> assemblyPaths;
    private string primaryAssemblyPath;
    private List<AssemblyReference> assemblyReferences;

    //A list of PluginFiles in the folder.  We'll work exclusively off of the cache as we are paying for an I/O read and couldn't find a better way
    //to get this from
    private HashSet<string> pluginFiles;

    #region LicenseUri property variables

    private bool hasLicense;
    private Uri licenseUri;
    private bool isLicenseUriSet;

    #endregion

    /// <summary>
    ///   Detect Csa plug ins from folder path.
    /// </summary>
    /// <param name="folder">Folder that contains set of Csa plugin folders.</param>
    public PluginFolderInfo(string folder)
    {
      folder.AssertNotNullOrEmpty(nameof(folder));

      Folder = folder;
      ParseFolderName();
    }

    /// <summary>
    ///   Detect Csa plug ins from folder path.
    /// </summary>
    /// <param name="folderInfo">Plugin folder path.</param>
    public PluginFolderInfo(DirectoryInfo folderInfo)
    {
      folderInfo.AssertNotNull(nameof(folderInfo));

      this.folderInfo = folderInfo;
      Folder = folderInfo.FullName;
      ParseFolderName();
    }

    /// <inheritdoc />
    public virtual string Folder { get; private set; }

    /// <inheritdoc />
    public virtual string PluginId { get; private set; }

    /// <inheritdoc />
    public virtual string Version { get; private set; }

    /// <inheritdoc />
    public virtual bool IsPrerelease { get; private set; }

    /// <inheritdoc />
    public virtual DirectoryInfo FolderInfo
    {
      get
      {
        if (folderInfo == null)
        {
          folderInfo = new DirectoryInfo(Folder);
        }

        return folderInfo;
      }
    }

    /// <inheritdoc />
    public virtual string NuspecPath
    {
      get
      {
        if (nuspecPath == null)
        {
          if (!ExceptionExtensions.TryExecute(() =>
          {
            // Single throws when more than one nuspec matches; TryExecute then turns that into an
            // empty path, the same as when none is found.
            if (TryFindIfFolderExists(Folder, new[] {PluginId + "*." + NuspecExtension}, false, out IEnumerable<string> specFiles))
            {
              return specFiles.Single();
            }

            // No specification for this plug-in version.
            return string.Empty;
          }, true, "Error while finding nuspec for " + PluginId + " in folder " + Folder + "!", out nuspecPath))
          {
            // Error occured while finding nuspec file.
            nuspecPath = string.Empty;
          }
        }

        return nuspecPath;
      }
    }

    /// <inheritdoc />
    public virtual IEnumerable<string> XmlFiles
    {
      get
      {
        if (xmlFiles == null)
        {
          if (!ExceptionExtensions.TryExecute(() =>
          {
            var searchQueries = new[] {"*.xml", "*.aceext", "*.acewizards", "*.aceparams", "*.aceview", "*.acegpio", "*.acechannels"};

            // Prefers the content subfolder and searches the whole plug-in folder only when
            // content does not exist.
            if (TryFindIfFolderExists(Path.Combine(Folder, "content"), searchQueries, true, out IEnumerable<string> files))
            {
              xmlFiles = files;
            }
            else
            {
              TryFindIfFolderExists(Folder, searchQueries, true, out files);
              xmlFiles = files;
            }

            return xmlFiles;
          }, true, "Error while finding xml files for " + PluginId + " in folder " + Folder, out xmlFiles))
          {
            // Error occured while finding xml files.
            xmlFiles = Enumerable.Empty<string>();
          }
        }

        return xmlFiles;
      }
    }

    /// <inheritdoc />
    public virtual string PrimaryAssemblyPath
    {
      get
      {
        if (primaryAssemblyPath == null)
        {
          //If we can't set the primary assembly path using the protocol below, we'll set this to an empty string
          // and go on our way.
          if (!TrySetPrimaryAssemblyPath(AssemblyPaths))
          {
            primaryAssemblyPath = string.Empty;
          }
        }

        return primaryAssemblyPath;
      }
    }

    /// <inheritdoc />
    public virtual IEnumerable<string> AssemblyPaths
    {
      get
      {
        if (assemblyPaths == null)
        {
          var searchQueries = new[] {"*.dll", "*.exe"};
          //If we are running in debug simply look to the walk the files discovered at startup.
          //Otherwise, attempt first to discover if the assembly are available in the library folder (packageFolder\\library\\*.dll)
          //if that fails, (or if we're debug mode)
          //Then attempt to find the assembly in the binaries folder (packageFolder\\build\\*.dll),
          //if that fails (or if we're debug mode), look within the root folder of the package.

          CheckPluginFilesInit();
          bool pluginLoaded = isDebug
            ? TryFindIfFolderExists(Folder, searchQueries, false, out assemblyPaths)
            : TryFindIfFolderExists(Path.Combine(Folder, "lib"), searchQueries, true, out assemblyPaths) ||
              TryFindIfFolderExists(Path.Combine(Folder, "build"), searchQueries, true, out assemblyPaths) ||
              TryFindIfFolderExists(Folder, searchQueries, false, out assemblyPaths);

          if (!pluginLoaded)
          {
            // Error occured while finding assembly files.
            assemblyPaths = Enumerable.Empty<string>();
          }
        }

        return assemblyPaths;
      }
    }

    /// <inheritdoc />
    public IEnumerable<AssemblyReference> AssemblyReferences
    {
      get
      {
        if (assemblyReferences == null)
        {
          // Puts the primary assembly first and removes its second copy, so it is referenced and
          // loaded before the others.
          IEnumerable<string> orderedAssemblyPaths =
            !string.IsNullOrEmpty(PrimaryAssemblyPath) ? AssemblyPaths.Prepend(PrimaryAssemblyPath).Distinct() : AssemblyPaths;
          //Requires full reference which cause FileLoadException on x64
          assemblyReferences = AssemblyReference.GetReferences(orderedAssemblyPaths).ToList();
        }

        return assemblyReferences;
      }
    }

    #region From OpenCsaFileInfo

    /// <summary>
    ///   Gets a value indicating whether or not this plugin assembly has a license file associated
    ///   with it. This is determined by a nuspec metadata property called "licenseUrl".
    /// </summary>
    public virtual bool HasLicense
    {
      get
      {
        if (!isLicenseUriSet)
        {
          hasLicense = TrySetLicenseUri();
          isLicenseUriSet = true;
        }

        return hasLicense;
      }
    }

    /// <summary>
    ///   Gets the Uri of the License file stored in the assembly folder.
    /// </summary>
    public virtual Uri LicenseUri
    {
      get
      {
        if (!isLicenseUriSet)
        {
          hasLicense = TrySetLicenseUri();
          isLicenseUriSet = true;
        }

        return licenseUri;
      }
    }

    /// <summary>
    ///   Checks if a file exists.
    /// </summary>
    /// <param name="filePath">File path.</param>
    /// <returns>True if given folder exists.</returns>
    protected virtual bool Exists(string filePath)
    {
      return File.Exists(filePath);
    }

    /// <summary>
    ///   Try find if folder exists.
    /// </summary>
    /// <param name="folder">Folder to scan.</param>
    /// <param name="searchQueries">Queries to search.</param>
    /// <param name="recursive">Determines if to search recursively.</param>
    /// <param name="files">Out parameter that contains direct sub files in the plugin folder.</param>
    /// <returns>True if operation succeeds.</returns>
    protected virtual bool TryFindIfFolderExists(string folder, IEnumerable<string> searchQueries, bool recursive, out IEnumerable<string> files)
    {
      CheckPluginFilesInit();
      // Remove directory separator if any.
      folder = folder.TrimEnd(Path.DirectorySeparatorChar);
      // Searching only folders inside the cache keeps lookups within this plug-in; a folder that
      // does not exist there yields no files and false.
      if (pluginFiles.Contains(folder))
      {
        Regex matcher = string.Join(",", searchQueries).GetRegexFromCsv(RegexOptions.IgnoreCase);

        // Recursive matching is by path prefix, so any entry below the folder matches.
        files = recursive
          ? pluginFiles.Where(f => f.StartsWithOrdinal(folder + Path.DirectorySeparatorChar, true) && matcher.IsMatch(Path.GetFileName(f)))
          : pluginFiles.Where(f => Path.GetDirectoryName(f).EqualsOrdinal(folder, true) && matcher.IsMatch(Path.GetFileName(f)));

        return true;
      }

      files = Enumerable.Empty<string>();
      return false;
    }

    private void CheckPluginFilesInit()
    {
      try
      {
        if (pluginFiles == null)
        {
          //Get an accurate list of the plugin files.  We'll cache this list because it will make our
          //discovery much faster for things like assembly paths, xml paths, etc.
          pluginFiles = new HashSet<string>(Directory.GetFileSystemEntries(Folder, "*", SearchOption.AllDirectories), StringComparer.OrdinalIgnoreCase);

          //Create a file match regular expression for a dll or an exe
          var matcher = new Regex("\\.(dll|exe)$", RegexOptions.IgnoreCase);

          // Runs before Folder is added to the set, and also records the primary assembly path as
          // a side effect.
          isDebug = TrySetPrimaryAssemblyPath(pluginFiles.Where(f => Path.GetDirectoryName(f).EqualsOrdinal(Folder.TrimEnd(Path.DirectorySeparatorChar), true) && matcher.IsMatch(f)));

          //Add the main folder to the cache (to eliminate incorrect searching of parent folders)
          pluginFiles.Add(Folder.TrimEnd(Path.DirectorySeparatorChar));
        }
      }
      catch(Exception e)
      {
        // Exceptions marked by RequiresThrow pass through unchanged; others become an IOException
        // naming the folder.
        if (e.RequiresThrow())
        {
          throw;
        }

        throw new IOException("Could not access/discover plug-in files in folder " + Folder, e);
      }
    }

    /// <summary>
    ///   Verify that the primary assembly path has been discovered.  We do this by searching for a file
    ///   name that is EXACTLY the same as the plugin ID or a file name that is contained in the plugin Id
    /// </summary>
    private bool TrySetPrimaryAssemblyPath(IEnumerable<string> paths)
    {
      // An exact id match wins over a file name contained in the id; e.g. for id "A.B.C",
      // "A.B.C.dll" beats "A.B.dll". Only the first match of each kind is used.
      string path = paths.FirstOrDefault(p => Path.GetFileNameWithoutExtension(p).EqualsOrdinal(PluginId, true)) ??
                    paths.FirstOrDefault(p => PluginId.Contains(Path.GetFileNameWithoutExtension(p)));

      if (path != null)
      {
        primaryAssemblyPath = path;
        return true;
      }

      return false;
    }

    #endregion

    /// <summary>
    ///   Parse plug-in folder name.
    /// </summary>
    private void ParseFolderName()
    {
      string folderName = folderInfo?.Name ?? Path.GetFileName(Folder.TrimEnd(Path.DirectorySeparatorChar));
      // The id is everything before the first dot followed by a digit; e.g. "Foo.Bar.1.2.3" gives
      // "Foo.Bar", and a name with no version keeps the whole name.
      PluginId = Regex.Split(folderName, @"\.\d+")[0];

      NuGetVersion semanticVersion = null;
      // Skips the dot between id and version; e.g. "Foo.Bar.1.2.3" leaves "1.2.3".
      int versionStartPos = PluginId.Length + 1;

      if (folderName.Length >= versionStartPos)
      {
        //TryParse needed because the Regex.Split method will not cut off a version at the
        //first two characters of a number. (i.e. 2020.26 would return "", "20", "20", "20", ".26")
        //This also aligns with our convention that plug-in folder names need to contains versions or release-type (i.e. Prerelease)
        NuGetVersion.TryParse(folderName.Substring(versionStartPos), out semanticVersion);
      }

      // A folder name without a parsable version gets SemanticNoVersion and is not prerelease.
      Version = semanticVersion?.ToNormalizedString() ?? PluginUtility.NoVersionString;
      IsPrerelease = semanticVersion?.IsPrerelease ?? false;
    }

    /// <summary>
    ///   Read license URI.
    /// </summary>
    private bool TrySetLicenseUri()
    {
      if (string.IsNullOrEmpty(NuspecPath))
      {
        return false;
      }

      var packageFolderReader = new CsaNuspecReader(NuspecPath);
      string url = packageFolderReader.GetLicenseUrl();

      if (string.IsNullOrEmpty(url))
      {
        // No license is given                
        return false;
      }

      if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
      {
        // invalid uri
        return false;
      }

      // Only file URIs are checked against the folder; other absolute URIs are kept without
      // checking.
      if (!uri.IsFile)
      {
        // Absolute uri
        licenseUri = uri;
        return true;
      }

      //
      // Relative uri is given
      // Check if it exists in the plugin folder.
      //      
      string relativePath = Path.Combine(Folder, uri.LocalPath.TrimStart('/'));

      if (!File.Exists(relativePath))
      {
        //license file not found
        return false;
      }

      //Save uri and return.
      licenseUri = new Uri("file://" + relativePath);
      return true;
    }
  }
}
