using System;
using DortaTor.IXNEBEX.Interfaces;


namespace DortaTor.IXNEBEX.PluginFinder
{

    /// <summary>
    /// Interface that describes the search for the evaluation board plugins that can be used
    /// with a connected pattern generator.
    /// </summary>
    public interface IFindEvalBoardPlugins
    {
        /// <summary>
        /// The name of the plugin finder as it should be displayed.
        /// </summary>
        string DisplayName
        {
            get;
        }

        /// <summary>
        /// Locate all evaluation board plugins, each created with the given device.
        /// </summary>
        /// <param name="ixnebex_device">The pattern generator the boards attach to.</param>
        /// <returns>One instance of each evaluation board plugin found.</returns>
        IEvalBoardInterface[] FindPlugins(IHardwareDevice ixnebex_device);

        /// <summary>
        /// Locate the evaluation board plugins whose file name matches the filter.
        /// </summary>
        /// <param name="ixnebex_device">The pattern generator the boards attach to.</param>
        /// <param name="filter">File name pattern after "DortaTor.IXNEBEX.EvalBoard.", e.g. "*" or "AD9122".</param>
        /// <returns>One instance of each evaluation board plugin found.</returns>
        IEvalBoardInterface[] FindPluginsFiltered(IHardwareDevice ixnebex_device, string filter);
    }
}
