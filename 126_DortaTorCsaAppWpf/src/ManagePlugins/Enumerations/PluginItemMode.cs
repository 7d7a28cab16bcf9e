/*
 * Lists three modes for plugin items: installed, online and updates.
 */
using System.Windows;

namespace DortaTor.Csa.App.Wpf.ManagePlugins.Enumerations
{
    public enum PluginItemMode
    {
        Installed,
        Online,
        Updates
    }
}
