// ApplicationLaunchMetric and ApplicationExitMetric: the launch metric that the main program (126) times its
// start-up steps with, and the exit metric it logs when it closes or crashes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace DortaTor.Csa.App.Profiling.Metrics
{
    /// <summary>Records the application launch and the time each named start-up step took.</summary>
    public class ApplicationLaunchMetric : UsageMetricBase
    {
        private readonly Dictionary<string, TimeSpan> benchmarks = new Dictionary<string, TimeSpan>();

        public ApplicationLaunchMetric()
            : base("ApplicationLaunch")
        {
        }

        /// <summary>Runs the action and records its duration under the name, replacing any earlier value.</summary>
        public void AddBenchmark(string name, Action action)
        {
            this.Benchmark(name, action, false);
        }

        /// <summary>Runs the action and adds its duration to the value already recorded under the name.</summary>
        public void AppendBenchmark(string name, Action action)
        {
            this.Benchmark(name, action, true);
        }

        private void Benchmark(string name, Action action, bool append)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                action();
            }
            finally
            {
                lock (this.benchmarks)
                {
                    var total = stopwatch.Elapsed;
                    if (append && this.benchmarks.TryGetValue(name, out var earlier))
                    {
                        total += earlier;
                    }

                    this.benchmarks[name] = total;
                    this.SetMeasure(name, total.ToString("G", CultureInfo.InvariantCulture));
                }
            }
        }
    }

    /// <summary>Records how the application exited and how long it ran since its launch.</summary>
    public class ApplicationExitMetric : UsageMetricBase
    {
        public ApplicationExitMetric(ApplicationLaunchMetric launchMetric)
            : base("ApplicationExit")
        {
            this.SetMeasure("ExitType", "Normal");
            this.SetMeasure("RunTime", (this.Timestamp - launchMetric.Timestamp).ToString("G", CultureInfo.InvariantCulture));
        }

        public ApplicationExitMetric(ApplicationLaunchMetric launchMetric, Exception unhandledException)
            : this(launchMetric)
        {
            this.SetMeasure("ExitType", "Error");
            this.SetMeasure("Exception", unhandledException.GetType().FullName);
            this.SetMeasure("ExceptionMessage", unhandledException.Message);
        }
    }
}
