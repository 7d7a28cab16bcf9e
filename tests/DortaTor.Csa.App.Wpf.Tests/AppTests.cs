using System;
using System.Linq;
using DortaTor.Csa.App.Profiling.Interfaces;
using DortaTor.Csa.App.Profiling.Metrics;
using DortaTor.Csa.App.Profiling.Settings;
using DortaTor.Csa.App.Wpf;
using DortaTor.Csa.App.Wpf.Usage;
using DortaTor.Csa.Remoting;
using Xunit;

namespace DortaTor.Csa.App.Wpf.Tests
{
    public class AppTests
    {
        [Fact]
        public void CrashDuringClosingIsLoggedAsSilentError()
        {
            var launch = new ApplicationLaunchMetric();
            Assert.Equal("Error", Measure(new ACEApplicationExitMetric(launch, new InvalidOperationException("boom")), "ExitType"));

            Program.IsClosing = true;
            try
            {
                Assert.Equal("SilentError", Measure(new ACEApplicationExitMetric(launch, new InvalidOperationException("boom")), "ExitType"));
                // A normal exit keeps its type even while closing.
                Assert.Equal("Normal", Measure(new ACEApplicationExitMetric(launch), "ExitType"));
            }
            finally
            {
                Program.IsClosing = false;
            }
        }

        [Fact]
        public void UsageGoesToTheExternalTableAndIsNotSentWithoutOptIn()
        {
            // Outside test mode and the company network, metrics go to the external table; an attached debugger
            // (the test host may run under one) outranks that and picks the debugging table.
            var provider = new TableProbe(new EmptyUsageLoggingSettings());
            string expected = System.Diagnostics.Debugger.IsAttached ? "ACE-Application-Usage-debugging" : "ACE-Application-Usage";
            Assert.Equal(expected, provider.Table(new ApplicationLaunchMetric()));

            bool failed = false;
            provider.UsageMetricSendFailed += (s, e) => failed = true;
            provider.LogUsage(new ApplicationLaunchMetric());
            Assert.False(provider.Enabled);
            Assert.False(failed);
        }

        [Fact]
        public void RemoteControlSettingsRestoreAndRaiseUpdate()
        {
            var config = new RemotingServerConfiguration();
            Assert.False(config.ServerEnabled);

            config.Settings.Items.Single(i => i.Name == "Enable Remote Control").Value = "True";
            config.Settings.Items.Single(i => i.Name == "Remote Control Port").Value = "5012";
            var saved = config.Settings.SaveSettings();

            var restored = new RemotingServerConfiguration();
            bool updated = false;
            restored.SettingsUpdated += (s, e) => updated = true;
            restored.Settings.RestoreSettings(saved);

            Assert.True(updated);
            Assert.True(restored.ServerEnabled);
            Assert.Equal(5012, restored.Ports.Single().Number);
            Assert.True(restored.Ports.Single().Enabled);
        }

        private static string Measure(IUsageMetric metric, string name) => metric.Data.Single(d => d.Name == name).Value;

        private sealed class TableProbe : ACEUsageLoggingProvider
        {
            public TableProbe(IUsageLoggingSettings settings)
                : base(settings)
            {
            }

            public string Table(IUsageMetric metric) => this.GetTableName(metric);
        }
    }
}
