/*
 * Checks that PlatformApiLoggerToolViewModel follows the PlatformMonitor. Adding a provider
 * creates a PlatformLogger for it, and toggling logging puts a Logger on the platform client.
 * Removing the provider drops the PlatformLogger and leaves an EmptyLogger on the client.
 * NoScriptRunners lets a ScriptManager be built with no script runners, and its Create and GetById
 * throw NotSupportedException.
 */
using System;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Scripting;
using DortaTor.EvalClient;
using DortaTor.EvalClient.Tests;
using Xunit;

namespace DortaTor.Csa.DeviceApiSupport.UI.Tests
{
    /// <summary>
    /// The platform API logger tool pane follows the platform monitor.
    /// </summary>
    public class PlatformApiLoggerToolViewModelTests
    {
        private sealed class NoScriptRunners : IGenericFactory
        {
            public TService Create<TService>() => throw new NotSupportedException();
            public TService GetById<TService>(string id) => throw new NotSupportedException();
            public void Release<TService>(TService instance) { }
        }

        [Fact]
        public void LogsTheMonitorsPlatformAndStopsLoggingWhenThePlatformGoes()
        {
            using (var server = new StandInPlatformServer())
            {
                var dialogs = new Dialogs();
                var monitor = new PlatformMonitor();
                // The ScriptManager gets an empty runner list and a factory that refuses every
                // lookup, so any attempt to obtain a script runner would throw.
                var scripts = new ScriptManager(new ScriptingConfiguration(), new ScriptRunnerExtensionPoint(new NoScriptRunners(), new IScriptRunner[0]));
                using (var tool = new PlatformApiLoggerToolViewModel(monitor, dialogs, dialogs, new ObjectStore(), scripts))
                {
                    Assert.Null(tool.PlatformLogger);
                    var provider = ClientFactory.Connect(server);

                    monitor.AddPlatformProvider(provider);
                    Assert.Same(provider, tool.PlatformLogger.PlatformProvider);
                    tool.PlatformLogger.ToggleLoggingCommand.Execute(null);
                    Assert.IsType<Logger>(provider.PlatformWrapper.Client.Logger);

                    monitor.RemovePlatformProvider(provider);
                    Assert.Null(tool.PlatformLogger);
                    // Removing the provider alone puts EmptyLogger back on the client, even though
                    // logging was never toggled off.
                    Assert.IsType<EmptyLogger>(provider.PlatformWrapper.Client.Logger);
                }
            }
        }
    }
}
