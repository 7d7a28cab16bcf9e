/*
 * Sends usage metrics to one process-wide provider and republishes that provider's four send
 * outcomes as static events. Constructing a UsageLogger stores the provider in a static field and
 * subscribes the forwarders. Dispose unsubscribes them and clears the field. Callers use the
 * static LogUsage, Enabled and events without holding an instance.
 */
namespace DortaTor.Csa.Evaluation.Usage;

using Logging;
using App.Profiling.Interfaces;

public sealed class UsageLogger : IDisposable
{
    private static IUsageLoggingProvider realProvider = null;
    /// <summary>
    /// Set once the missing-provider message has been traced. Nothing resets it, so the message
    /// appears at most once per process.
    /// </summary>
    private static bool reportedMissingProvider = false;

    public UsageLogger(IUsageLoggingProvider provider)
    {
        provider.AssertNotNull(nameof(provider));
        realProvider = provider;
        realProvider.UsageMetricSent += OnUsageMetricSent;
        realProvider.UsageMetricSendFailed += OnUsageMetricSendFailed;
        realProvider.UsageMetricsSent += OnUsageMetricsSent;
        realProvider.UsageMetricsSendFailed += OnUsageMetricsSendFailed;
    }

    private static void OnUsageMetricSent(object sender, EventArgs<IUsageMetric> e)
    {
        UsageMetricSent?.Invoke(sender, e);
    }

    private static void OnUsageMetricSendFailed(object sender, EventArgs<IUsageMetric> e)
    {
        UsageMetricSendFailed?.Invoke(sender, e);
    }

    private static void OnUsageMetricsSent(object sender, EventArgs<IEnumerable<IUsageMetric>> e)
    {
        UsageMetricsSent?.Invoke(sender, e);
    }

    private static void OnUsageMetricsSendFailed(object sender, EventArgs<IEnumerable<IUsageMetric>> e)
    {
        UsageMetricsSendFailed?.Invoke(sender, e);
    }

    public static event EventHandler<EventArgs<IUsageMetric>> UsageMetricSent;

    public static event EventHandler<EventArgs<IUsageMetric>> UsageMetricSendFailed;

    public static event EventHandler<EventArgs<IEnumerable<IUsageMetric>>> UsageMetricsSent;

    public static event EventHandler<EventArgs<IEnumerable<IUsageMetric>>> UsageMetricsSendFailed;

    public static bool Enabled
    {
        get
        {
            // False whenever no provider is stored, including after Dispose.
            return realProvider?.Enabled ?? false;
        }
    }

    /// <summary>
    /// With no provider, the first call writes one trace line and later calls return silently. The
    /// metric is dropped in both cases.
    /// </summary>
    public static void LogUsage(IUsageMetric metric)
    {
        if (realProvider == null)
        {
            if (reportedMissingProvider) return;

            TraceLogger.WriteLine($"{nameof(UsageLogger)} cannot log because {nameof(IUsageLoggingProvider)} isn't defined");
            reportedMissingProvider = true;
        } 
        else 
        {
            realProvider.LogUsage(metric);
        }
    }

    public void Dispose()
    {
        if (realProvider != null)
        {
            realProvider.UsageMetricSent -= OnUsageMetricSent;
            realProvider.UsageMetricSendFailed -= OnUsageMetricSendFailed;
            realProvider.UsageMetricsSent -= OnUsageMetricsSent;
            realProvider.UsageMetricsSendFailed -= OnUsageMetricsSendFailed;
            // After this, LogUsage takes the missing-provider path until another UsageLogger is
            // constructed.
            realProvider = null;
        }
    }
}
