/*
 * Subclasses ApplicationExitMetric unchanged, adding no members of its own.
 */
using DortaTor.Csa.App.Profiling.Metrics;

namespace DortaTor.Csa.App.Wpf.Usage
{
    public class ACEApplicationExitMetric : ApplicationExitMetric
    {

    }
}
