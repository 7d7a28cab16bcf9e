// The usage-profiling assembly's metric and provider contracts, which no part of the repository holds: the types that
// DortaTor.Csa.Evaluation's usage logger and metrics use. A metric keeps its measures; a provider sends them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using DortaTor.Csa;

namespace DortaTor.Csa.App.Profiling.Interfaces
{
    /// <summary>A named measure of a usage metric.</summary>
    public class UsageMeasure
    {
        public UsageMeasure(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }

    /// <summary>One usage record: a name, when it was taken and its measures.</summary>
    public interface IUsageMetric
    {
        string Name { get; }

        DateTime Timestamp { get; }

        DateTime TimestampUtc { get; }

        IEnumerable<UsageMeasure> Data { get; }
    }

    /// <summary>Sends usage metrics somewhere.</summary>
    public interface IUsageLoggingProvider
    {
        event EventHandler<EventArgs<IUsageMetric>> UsageMetricSent;

        event EventHandler<EventArgs<IUsageMetric>> UsageMetricSendFailed;

        event EventHandler<EventArgs<IEnumerable<IUsageMetric>>> UsageMetricsSent;

        event EventHandler<EventArgs<IEnumerable<IUsageMetric>>> UsageMetricsSendFailed;

        bool Enabled { get; }

        void LogUsage(IUsageMetric metric);
    }
}

namespace DortaTor.Csa.App.Profiling.Metrics
{
    using DortaTor.Csa.App.Profiling.Interfaces;

    /// <summary>A metric whose measures are set by name; setting a name again replaces its value.</summary>
    public abstract class UsageMetricBase : IUsageMetric
    {
        private readonly Dictionary<string, string> measures = new Dictionary<string, string>();

        protected UsageMetricBase(string name)
        {
            this.Name = name;
            this.Timestamp = DateTime.Now;
        }

        public string Name { get; }

        public DateTime Timestamp { get; }

        public DateTime TimestampUtc => this.Timestamp.ToUniversalTime();

        public virtual IEnumerable<UsageMeasure> Data => this.measures.Select(m => new UsageMeasure(m.Key, m.Value)).ToList();

        protected void SetMeasure(string name, string value)
        {
            this.measures[name] = value;
        }
    }

    /// <summary>A metric that also measures the time from its creation until its data is read.</summary>
    public abstract class DurationMetric : UsageMetricBase
    {
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        protected DurationMetric(string name)
            : base(name)
        {
        }

        public override IEnumerable<UsageMeasure> Data
        {
            get
            {
                this.SetMeasure("Duration", this.stopwatch.Elapsed.ToString("G", CultureInfo.InvariantCulture));
                return base.Data;
            }
        }
    }
}
