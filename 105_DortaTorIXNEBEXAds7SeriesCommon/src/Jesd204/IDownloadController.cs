/*
 * Playback setup in which PlayStartAddress and PlayLength are ulong but SetupVectorToPlay takes
 * uint, so values above uint.MaxValue fit only the properties.
 */
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public interface IDownloadController
    {
        ulong PlayStartAddress { get; set; }

        ulong PlayLength { get; set; }

        PRBSMode PRBSMode { get; set; }

        MemoryPriority MemoryPriority { get; set; }

        void SetupVectorToPlay(uint address, uint numBytes);
    }
}
