/*
 * Links an artefact to the plug-in it came from, and lists that plug-in's files for a given
 * PluginFileType.
 */
using System.Collections.Generic;
using DortaTor.Csa.Plugins.Enums;

namespace DortaTor.Csa.Plugins
{
    public interface IPluginArtefact
    {
        IPlugin SourcePlugin { get; }
        IEnumerable<string> GetPluginFiles(PluginFileType fileType);
    }
}
