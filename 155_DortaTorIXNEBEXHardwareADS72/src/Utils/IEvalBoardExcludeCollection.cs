using System.Collections.Generic;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Utils
{
    /// <summary>
    /// A List of evaluation boards that return true during the early stage of hardware detection
    /// were eliminated from the HardwareControl.dll version checker, but not fulling exclude drawing the evaluation boards from ACE's GUI
    /// </summary>
    public interface IEvalBoardExcludeCollection
    {
        /// <summary>
        /// Identifiers of boards skipped during early detection.
        /// </summary>
        IEnumerable<string> ExcludeList { get; }
        /// <summary>
        /// Tells whether an eval board ID is on the exclude list.
        /// </summary>
        bool Contains(string evalBoardId);
    }
}
