using DortaTor.Csa.Evaluation.Chips;

namespace DortaTor.Csa.DeviceApiSupport
{
    ///<summary>
    /// Class that implements PlatformControllerBoardBase, for use when operating the platform over a standard connection
    ///</summary>
    public sealed class StandardPlatformControllerBoard : PlatformControllerBoardBase
    {
        /// <summary>
        /// Adds no behavior; it exists so the standard connection has its own concrete board type.
        /// </summary>
        public StandardPlatformControllerBoard(IChipFactory chipFactory, PlatformMonitor platformMonitor)
            : base(chipFactory, platformMonitor)
        {
        }
    }
}
