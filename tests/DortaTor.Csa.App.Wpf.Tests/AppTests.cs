using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DortaTor.Csa.App.Profiling.Interfaces;
using DortaTor.Csa.App.Profiling.Metrics;
using DortaTor.Csa.App.Profiling.Settings;
using DortaTor.Csa.App.Wpf;
using DortaTor.Csa.App.Wpf.Usage;
using DortaTor.Csa.Evaluation.Remoting;
using DortaTor.Csa.Evaluation.Usage;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Remoting.Clients;
using DortaTor.Csa.Remoting.Servers;
using DortaTor.Csa.Transactions;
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
        public void LaunchAndExitMetricsAreLoggedThroughTheRegisteredProvider()
        {
            // The provider that the application installer registers; the hosted telemetry service is not rebuilt, so
            // every metric of an opted-in user ends as not sent.
            var provider = new ACEUsageLoggingProvider(new OptedIn());
            var failed = new List<IUsageMetric>();
            provider.UsageMetricSendFailed += (s, e) => failed.Add(e.Data);
            var launch = new ApplicationLaunchMetric();

            using (new UsageLogger(provider))
            {
                UsageLogger.LogUsage(launch);
                UsageLogger.LogUsage(new ACEApplicationExitMetric(launch));
            }

            Assert.Same(launch, failed[0]);
            Assert.Equal("Normal", Measure(failed[1], "ExitType"));
            Assert.Equal(2, failed.Count);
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

        [Fact]
        public void TheRemoteControlServerServesThePortOfTheProgramsSettings()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var config = new RemotingServerConfiguration();
            config.Settings.Items.Single(i => i.Name == "Enable Remote Control").Value = "True";
            config.Settings.Items.Single(i => i.Name == "Remote Control Port").Value = port.ToString();

            // The program's request executor (the evaluation installer registers it), over a broker that creates nothing:
            // no request reaches it here.
            var executor = new RequestExecutor(new TransactionBroker(null, null, new TransactionPropertyParser()), new ObjectStore(), new DefaultScriptParser());
            using (new RemotingServerManager(executor, config))
            using (var clients = ClientManager.Create())
            {
                // The client (as the console client 096 does) opens its channel at once: this fails with no server.
                var client = clients.CreateRequestClient(port.ToString());

                // The server runs each request on the WPF application's UI thread; Mono has none, so the reply is empty.
                Assert.Equal(string.Empty, client.Send("GET CONTEXT"));
            }
        }

        private static string Measure(IUsageMetric metric, string name) => metric.Data.Single(d => d.Name == name).Value;

        private sealed class OptedIn : IUsageLoggingSettings
        {
            public string ApplicationName => "Test";
            public string ApplicationTheme => string.Empty;
            public string ApplicationVersion => "1.0";
            public string InstanceId => "1";
            public bool IsFirstUse => false;
            public bool IsPrivacyStatementNew => false;
            public string PrivacyStatementPath => string.Empty;
            public string UserId => "user";
            public bool UserOptedIn { get => true; set { } }
            public void Save()
            {
            }
        }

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
