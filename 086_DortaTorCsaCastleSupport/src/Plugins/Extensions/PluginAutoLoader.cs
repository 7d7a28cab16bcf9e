using DortaTor.Csa.Plugins;
using System;
using System.Linq;

namespace DortaTor.Csa.CastleSupport.Plugins.Extensions
{
    /// <summary>
    /// Will walk <see cref="PluginRepository"> PluginsFolder(s) and load each discrete plugin path contained therein, alternativley specify the plugin path with the environmental variable CSA_PLUGIN_DEBUG_PATH
    /// </summary>
    public class PluginAutoLoader
    {
        private readonly PluginRepository repository;
        private readonly PluginFolderConfiguration configuration;

        /// <summary>
        /// Constructor, <see cref="PluginAutoLoader"/>
        /// </summary>
        /// <param name="repository">“<see cref="PluginRepository"> instance.</param>
        /// <exception cref="ArgumentNullException"/>
        public PluginAutoLoader(PluginRepository repository)
        {
            // With this constructor configuration stays null, so LoadPlugins skips configured
            // folders.
            repository.AssertNotNull(nameof(repository));
            this.repository = repository;
        }

        /// <summary>
        /// Constructor, <see cref="PluginAutoLoader"/>
        /// </summary>
        /// <param name="repository">“<see cref="PluginRepository"> instance.</param>
        /// <param name="configuration"><see cref="PluginFolderConfiguration"/></param>
        /// <exception cref="ArgumentNullException"/>
        public PluginAutoLoader(PluginRepository repository, PluginFolderConfiguration configuration) : this(repository)
        {
            configuration.AssertNotNull(nameof(configuration));
            this.configuration = configuration;
        }

        /// <summary>
        /// Start Auto Load
        /// </summary>
        public void Start()
        {
            LoadPlugins();
        }

        /// <summary>
        /// Load plugins from local directory or specified Debug path.
        /// </summary>
        private void LoadPlugins()
        {
            // Precedence is the debug path first, then the first configured folder, then the
            // install path. Exactly one folder is set.
            string pluginEnv = PluginPaths.PluginDebugPath;

            // An empty debug path counts the same as an unset one.
            if (!string.IsNullOrEmpty(pluginEnv))
            {
                repository.SetPluginsFolder(pluginEnv);
            }
            else if (configuration != null && configuration.PluginFolders.Any())
            {
                // Only the first configured folder is used here. Any others are ignored.
                repository.SetPluginsFolder(configuration.PluginFolders.First<string>());
            }
            else
            {
                repository.SetPluginsFolder(PluginPaths.PluginInstallPath);
            }
        }
    }
}
