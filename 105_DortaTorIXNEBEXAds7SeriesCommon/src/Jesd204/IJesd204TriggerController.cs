/*
 * Trigger settings on top of IController: out mode, in mode and in polarity are writable, while
 * TriggerInStatus and TriggerInIsTriggered are read-only. The TRIG_ bits of SYNC_CTRL in
 * FPGARegisterMap share these names.
 */
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public interface IJesd204TriggerController : IController
    {
        TriggerOutMode TriggerOutMode {get; set;}

        TriggerInMode TriggerInMode { get; set; }

        TriggerInPolarity TriggerInPolarity { get; set; }

        TriggerInStatus TriggerInStatus { get; }

        bool TriggerInIsTriggered { get; }
    }
}
