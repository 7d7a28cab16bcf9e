/*
 * Describes a plug-in folder on disk. It gives the folder as a path string and as a DirectoryInfo,
 * the plug-in id, the primary and other assembly paths, the assembly references and the XML files.
 * It also says whether a license is present and gives a license URI.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DortaTor.Csa.Plugins
{
    public interface IPluginFolderInfo
    {
        string Folder { get; }
        DirectoryInfo FolderInfo { get; }
        string PluginId { get; }
        string PrimaryAssemblyPath { get; }
        IEnumerable<string> AssemblyPaths { get; }
        IEnumerable<AssemblyReference> AssemblyReferences { get; }
        IEnumerable<string> XmlFiles { get; }
        bool HasLicense { get; }
        Uri LicenseUri { get; }
    }
}
