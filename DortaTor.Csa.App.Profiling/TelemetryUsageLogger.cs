// Stand-in: the provider of the hosted telemetry service, which is not rebuilt here; it sends nothing and reports
// each metric as not sent.
using DortaTor.Csa.App.Profiling.Interfaces;

namespace DortaTor.Csa.App.Profiling.Providers
{
    /// <summary>The hosted telemetry service's provider. The service is not rebuilt: no metric is sent.</summary>
    public abstract class TelemetryUsageLogger : UsageLoggingProviderBase
    {
        protected TelemetryUsageLogger(IUsageLoggingSettings settings, string appId, string url)
            : base("Telemetry Logger", settings)
        {
        }

        protected abstract string GetTableName(IUsageMetric metric);

        protected override bool TryLogUsage(IUsageMetric metric) => false;
    }
}
