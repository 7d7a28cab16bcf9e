using System;
using System.Runtime.InteropServices;
using DortaTor.IXNEBEX.Interfaces;


namespace DortaTor.IXNEBEX.PluginFinder
{

    /// <summary>
    /// Interface that describes the general search capability for finding available hardware
    /// connected to the system running the EV software.
    /// </summary>
    [
    InterfaceType(ComInterfaceType.InterfaceIsDual),
    Guid("55543D95-8B1F-496a-8418-79211844EED7")
    ]
    public interface IFindHardwarePlugins
    {
        /// <summary>
        /// The name of the plugin as it should be displayed in the list of available
        /// hardware.
        /// </summary>
        [DispId(1)]
        string DisplayName
        {
            // This text is shown in the list of available hardware.
            get;
        }

        /// <summary>
        /// Locate all hardware plugins provided in the IHardwareInterface binary.
        /// </summary>
        /// <returns>A single instance of the hardwares connected to the system.</returns>
        [DispId(2)]
        IHardwareInterface[] FindPlugins();

        /// <summary>
        /// Locate all hardware plugins that match unique identification string as provided in the plugin.
        /// </summary>
        /// 
        /// <param name="filter">Unique identification string as provided in the plugin (the IDN command)</param>
        /// 
        /// <returns>A single instance of the hardwares connected to the system.</returns>
        [DispId(3)]
        IHardwareInterface[] FindPluginsFiltered(string filter);
    }
}
