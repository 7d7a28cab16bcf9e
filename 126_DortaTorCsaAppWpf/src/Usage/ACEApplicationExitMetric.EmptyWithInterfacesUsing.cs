using DortaTor.Csa.App.Profiling.Metrics;
using DortaTor.Csa.App.Profiling.Interfaces;

namespace DortaTor.Csa.App.Wpf.Usage
{
    /// <summary>
    /// An application exit metric for the ACE application.
    /// </summary>
    public class ACEApplicationExitMetric : ApplicationExitMetric
    {
    }
}
