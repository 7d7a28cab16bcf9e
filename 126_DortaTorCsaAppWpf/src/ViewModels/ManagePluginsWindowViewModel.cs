/*
 * Keeps the plugin item mode chosen in the manage-plugins window, starting at Installed, and
 * offers every PluginItemMode value as a list to pick from. Setting the selection raises a
 * property-changed notification for bindings.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DortaTor.Csa.App.Wpf.ManagePlugins.Enumerations;

namespace DortaTor.Csa.App.Wpf.ViewModels
{
    public sealed class ManagePluginsWindowViewModel : ViewModelBase
    {
        private PluginItemMode selectedPluginItemMode = PluginItemMode.Installed;
        public PluginItemMode SelectedPluginItemMode
        {
            get { return selectedPluginItemMode; }
            set
            {
                selectedPluginItemMode = value;
                OnPropertyChanged("SelectedPluginItemMode");
            }
        }

        public List<PluginItemMode> PluginItemModes
        {
            get { return pluginItemModes; }
        }

        /// <summary>
        /// Built once per instance from the enum, so a new PluginItemMode member appears here
        /// automatically, in ascending value order.
        /// </summary>
        private readonly List<PluginItemMode> pluginItemModes = Enum.GetValues(typeof(PluginItemMode)).OfType<PluginItemMode>().ToList();
    }
}
