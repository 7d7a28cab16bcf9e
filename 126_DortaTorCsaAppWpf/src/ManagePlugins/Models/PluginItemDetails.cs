namespace DortaTor.Csa.App.Wpf.ManagePlugins.Models
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// List of plugin information.
    /// </summary>
    public class PluginItemDetails : ObservableCollection<PluginItemDetail>
    {
    }
}
