/*
 * Enumerates three outcomes of advanced debug handling: default, a reset request, or a power-cycle
 * request.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using System.Windows.Forms;

namespace DortaTor.IXNEBEX.Hardware.ADS72.AdvDebug
{
    enum AdvancedDebugReturnEnum
    {
        Default,
        ResetRequested,
        PowerCycleRequested
    }
}
