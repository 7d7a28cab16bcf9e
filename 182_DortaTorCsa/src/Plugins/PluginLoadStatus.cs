/*
 * Records whether a plug-in's extensions loaded or failed to load.
 */
namespace DortaTor.Csa.Plugins
{
    public enum PluginLoadStatus
    {
        ExtensionsLoaded,
        ExtensionLoadFailed
    }
}
