/*
 * Lets a derived factory try to build a plugin from a folder, and falls back to an EmptyPlugin
 * when TryCreatePlugin returns false.
 */
namespace DortaTor.Csa.Plugins
{
    public abstract class PluginFactoryBase
    {
        internal IPlugin CreatePlugin(INugetPluginFolderInfo info, PluginRepository repository)
        {
            info.AssertNotNull("pluginInfo");
            repository.AssertNotNull("repository");
            IPlugin plugin;
            if (this.TryCreatePlugin(info, repository, out plugin))
            {
                return plugin;
            }

            return new EmptyPlugin(info, repository);
        }

        /// <summary>
        /// Return false to get the EmptyPlugin fallback; when true, plugin is returned as is.
        /// </summary>
        protected abstract bool TryCreatePlugin(INugetPluginFolderInfo info, PluginRepository repository, out IPlugin plugin);
    }
}
