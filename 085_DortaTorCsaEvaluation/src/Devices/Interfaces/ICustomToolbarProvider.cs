using DortaTor.Csa.Evaluation.Toolbar;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Interfaces
{
    /// <summary>
    /// Provides the option for a Block to have it's own Toolbar apart from the toolbar displayed
    /// for the given device
    /// </summary>
    public interface ICustomToolbarProvider
    {
        /// <summary>
        /// Toolbar sequences shown for this block instead of those of its device.
        /// </summary>
        List<ToolbarSequenceDefinition> ToolBarSequences { get; set; }
    }
}
