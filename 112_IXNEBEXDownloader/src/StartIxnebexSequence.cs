/*
 * Launches the executing assembly as a new process, passing one /alienAssemblyFolder argument for
 * the application base directory and one per plugin folder. Folders come from the injected
 * configuration when present, else the single default plugin install path. Environment variables
 * in each folder are expanded first.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Transactions;
using DortaTor.IXNEBEX.Interfaces;

namespace IXNEBEXDownloader
{
    [ContextName("StartIxnebex")]
    public class StartIxnebexSequence : DeviceSequenceTransaction
    {
        private PluginFolderConfiguration _pluginFolderConfig;

        public StartIxnebexSequence()
        {
        }

        public StartIxnebexSequence(PluginFolderConfiguration config)
        {
            _pluginFolderConfig = config;
        }

        protected override void DoInvoke()
        {
            // The trailing backslash is trimmed so it does not escape the closing quote when the
            // command line is parsed.
            string paramString = "/alienAssemblyFolder=\"" + AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\') + "\" ";
            string ixnebexPath = Assembly.GetExecutingAssembly().Location;

            var pluginFolders = _pluginFolderConfig != null ? _pluginFolderConfig.PluginFolders : new[] {PluginPaths.PluginInstallPath};
            foreach (var pluginFolder in pluginFolders)
            {
                var expandedPath = Environment.ExpandEnvironmentVariables(pluginFolder);
                paramString += "/alienAssemblyFolder=\"" + expandedPath + "\" ";
            }
            
            Process.Start(ixnebexPath, paramString);
        }

    }
}
