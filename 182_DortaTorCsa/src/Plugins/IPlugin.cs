using System.Collections.Generic;
using DortaTor.Csa.Package;
using DortaTor.Csa.Plugins.Extensions;

namespace DortaTor.Csa.Plugins
{
    /// <summary>
    /// In charge of providing the information needed to install/remove an extension from a kit or system
    /// </summary>
    public interface IPlugin : IPackageInfo
    {
        /// <summary>
        /// Plug-ins that must be present before this one can be installed or loaded.
        /// </summary>
        IEnumerable<IPlugin> Dependencies { get; }
        string PluginId { get; }
        string PluginPath { get; }
        string ExtensionsPath { get; }
        /// <summary>
        /// Local means the plug-in's files exist on this machine; None means they do not.
        /// </summary>
        PluginPresence Presence { get; }

        /// <summary>
        /// ExtensionLoadFailed marks a plug-in whose extensions could not be loaded.
        /// </summary>
        PluginLoadStatus LoadStatus { get; }
        PluginRepository Repository { get; }

        IEnumerable<Extension> Extensions { get; }
        IEnumerable<string> AssemblyPaths { get; }
        IEnumerable<AssemblyReference> AssemblyReferences { get; }
    }
}
