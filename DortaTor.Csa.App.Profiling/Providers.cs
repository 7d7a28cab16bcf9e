// The providers and settings that the main program (126) registers: the provider base, and the empty provider and
// settings used when usage logging is off. The telemetry provider is in TelemetryUsageLogger.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using DortaTor.Csa;
using DortaTor.Csa.App.Profiling.Interfaces;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.App.Profiling.Providers
{
    /// <summary>Sends a metric when the user opted in, and reports whether it was sent.</summary>
    public abstract class UsageLoggingProviderBase : IUsageLoggingProvider, IDisposable
    {
        protected UsageLoggingProviderBase(string name, IUsageLoggingSettings settings)
        {
            this.Name = name;
            this.Settings = settings;
        }

        public event EventHandler<EventArgs<IUsageMetric>> UsageMetricSent;

        public event EventHandler<EventArgs<IUsageMetric>> UsageMetricSendFailed;

        public event EventHandler<EventArgs<IEnumerable<IUsageMetric>>> UsageMetricsSent;

        public event EventHandler<EventArgs<IEnumerable<IUsageMetric>>> UsageMetricsSendFailed;

        public string Name { get; }

        public IUsageLoggingSettings Settings { get; }

        public bool Enabled => this.Settings.UserOptedIn;

        public void LogUsage(IUsageMetric metric)
        {
            if (!this.Enabled)
            {
                return;
            }

            if (this.TryLogUsage(metric))
            {
                this.UsageMetricSent?.Invoke(this, new EventArgs<IUsageMetric>(metric));
            }
            else
            {
                this.UsageMetricSendFailed?.Invoke(this, new EventArgs<IUsageMetric>(metric));
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected abstract bool TryLogUsage(IUsageMetric metric);

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>The provider used when usage logging is off: it is never enabled and sends nothing.</summary>
    public class EmptyUsageLogger : IUsageLoggingProvider
    {
        public event EventHandler<EventArgs<IUsageMetric>> UsageMetricSent { add { } remove { } }

        public event EventHandler<EventArgs<IUsageMetric>> UsageMetricSendFailed { add { } remove { } }

        public event EventHandler<EventArgs<IEnumerable<IUsageMetric>>> UsageMetricsSent { add { } remove { } }

        public event EventHandler<EventArgs<IEnumerable<IUsageMetric>>> UsageMetricsSendFailed { add { } remove { } }

        public bool Enabled => false;

        public void LogUsage(IUsageMetric metric)
        {
        }
    }
}

namespace DortaTor.Csa.App.Profiling.Settings
{
    /// <summary>The settings used when usage logging is off: the user has not opted in and nothing is saved.</summary>
    public class EmptyUsageLoggingSettings : IUsageLoggingSettings
    {
        public string ApplicationName => string.Empty;

        public string ApplicationTheme => string.Empty;

        public string ApplicationVersion => string.Empty;

        public string InstanceId => string.Empty;

        public bool IsFirstUse => false;

        public bool IsPrivacyStatementNew => false;

        public string PrivacyStatementPath => string.Empty;

        public string UserId => string.Empty;

        public bool UserOptedIn
        {
            get => false;
            set { }
        }

        public void Save()
        {
        }
    }
}
