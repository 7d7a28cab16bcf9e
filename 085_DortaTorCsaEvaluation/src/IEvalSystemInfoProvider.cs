/*
 * Supplies system info, refreshes it on request, and exposes a SystemInfoChanged event.
 */
using System;

namespace DortaTor.Csa.Evaluation
{
    public interface IEvalSystemInfoProvider
    {
        event EventHandler SystemInfoChanged;
        IEvalSystemInfo SystemInfo { get; }
        void RefreshSystemInfo();
    }
}
