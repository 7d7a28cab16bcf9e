using System;
using System.IO;
using System.Linq;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using DortaTor.Csa.App.Installers.Ace;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Events;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.CastleSupport.Plugins.Extensions;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Security;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.App.Installers.Tests
{
    /// <summary>
    /// The application core with the installers that load without WPF (transactions, sessions); the
    /// others name WPF views and cannot be installed under Mono.
    /// </summary>
    public sealed class ApplicationCoreTests
    {
        // The UI installer's polling manager needs WPF: the transaction manager polls nothing here.
        private static AceCore Core(params IWindsorInstaller[] installers) => Core(new string[0], installers);

        private static AceCore Core(string[] allowedKeys, params IWindsorInstaller[] installers)
        {
            var core = new AceCore(allowedKeys, installers);
            core.RegisterSingleton<NoPolling>(typeof(IPollingManager));
            // As the evaluation installer (which names WPF views) registers it for the plug-in host.
            core.RegisterSingleton<EvaluationXElementInfo>(typeof(IXElementInfo));
            return core;
        }

        [Fact]
        public void TheSessionsEvalSystemElementHandsTheSystemToTheManagerAndTakesItBack()
        {
            using (var core = Core(new TransactionsInstaller(), new SessionInstaller()))
            {
                core.RegisterSingleton<ObjectStore>();
                // The subsystems' mediator: the plain EventMediator, where the UI installer (WPF) registers its
                // dispatcher-bound UISafeEventMediator.
                core.Register<EventMediator>();
                var element = core.Resolve<ISessionElement>();
                var manager = core.Resolve<IEvalSystemManager>();
                var store = core.Resolve<ObjectStore>();
                Assert.False(manager.HasSystem);

                element.Open();
                Assert.Same(manager.System, store.GetObject("Root::System"));

                manager.System.CreateSubsystem(manager.System);
                Assert.True(element.HasChanged);
                var saved = new System.Xml.Linq.XElement("EvalSystem");
                element.Save(saved);
                Assert.Contains("Subsystem", saved.ToString());

                element.Close();
                Assert.False(manager.HasSystem);
                Assert.False(store.TryGetObject("Root::System", out _));
            }
        }

        [Fact]
        public void AtStartThePluginsOfTheConfiguredFolderAreLoadedAndAnUnsignedOneStaysUnverified()
        {
            var plugins = Path.Combine(Path.GetTempPath(), "plugins-" + Guid.NewGuid().ToString("N"));
            var folder = Path.Combine(plugins, "Board.StartTest.1.0.0");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Board.StartTest.nuspec"), @"<?xml version=""1.0""?>
<package xmlns=""http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd""><metadata><id>Board.StartTest</id><version>1.0.0</version><authors>DortaTor</authors><description>Start test board</description></metadata></package>");
            File.WriteAllText(Path.Combine(folder, "Board.StartTest.extensions.xml"), @"<?xml version=""1.0"" encoding=""utf-8""?>
<Plugin xmlns=""DortaTor/Csa/Plugins/Extensions/Extensions.xsd""><Extensions /></Plugin>");
            // The plug-in's own assembly, unsigned.
            File.Copy(typeof(ApplicationCoreTests).Assembly.Location, Path.Combine(folder, "Board.StartTest.dll"));
            try
            {
                using (var core = Core(new TransactionsInstaller()))
                {
                    // As CsaApplicationInstaller registers them, the settings as a settings provider (its Install
                    // names WPF views, so it cannot run here).
                    core.RegisterSingleton<PluginFolderConfiguration>(typeof(ISettingsProvider), typeof(PluginFolderConfiguration));
                    core.RegisterSingleton<PluginAutoLoader>();

                    // The folder that the user adds on the settings page of plug-in folders.
                    var row = new ConfigurationSetting("Folder");
                    row.AddItem(new ConfigurationSetting("Plug-in Folder", plugins));
                    row.AddItem(new ConfigurationSetting("Enabled", "True"));
                    core.Resolve<PluginFolderConfiguration>().Settings.Items.GetSetting("Folders").AddItem(row);

                    // CsaApplication starts the loader once the main window is up.
                    core.Resolve<PluginAutoLoader>().Start();

                    var plugin = core.Resolve<PluginRepository>().Plugins.Single(p => p.PluginId == "Board.StartTest");
                    Assert.False(plugin.IsProperlySigned());
                    Assert.NotEmpty(plugin.GetSigningErrorMessage());
                }
            }
            finally
            {
                Directory.Delete(plugins, true);
            }
        }

        [Fact]
        public void AnUnsignedInstallerIsHeldBackUntilItIsForced()
        {
            var exeFolder = ApplicationDataPathSettings.ExecutableFolderPath;
            var unsigned = Path.Combine(exeFolder, "DortaTor.Csa.App.Testinstallers.dll");
            File.Copy(typeof(ApplicationCoreTests).Assembly.Location, unsigned, true);
            try
            {
                using (var core = Core(new[] { "0123456789ABCDEF" }, new TransactionsInstaller()))
                {
                    Assert.True(core.HasSigningIssues);
                    Assert.NotNull(core.Resolve<ITransactionBroker>());
                    Assert.Throws<InvalidOperationException>(() => core.Resolve<Marker>());

                    core.RegisterUnverifiedComponents();

                    Assert.False(core.HasSigningIssues);
                    Assert.NotNull(core.Resolve<Marker>());
                }
            }
            finally
            {
                File.Delete(unsigned);
            }
        }

        [Fact]
        public void ACheckAfterStartLeavesTheStartedInstallersAlone()
        {
            var exeFolder = ApplicationDataPathSettings.ExecutableFolderPath;
            var unsigned = Path.Combine(exeFolder, "DortaTor.Csa.App.Testinstallers.dll");
            File.Copy(typeof(ApplicationCoreTests).Assembly.Location, unsigned, true);
            try
            {
                using (var core = Core(new[] { "0123456789ABCDEF" }, new TransactionsInstaller()))
                {
                    Assert.NotNull(core.Resolve<ITransactionBroker>());

                    // The unsigned installer is checked again, as the start-up dialog does while it waits.
                    core.ValidateInstallers();

                    Assert.True(core.HasSigningIssues);
                    Assert.NotNull(core.Resolve<ITransactionBroker>());
                }
            }
            finally
            {
                File.Delete(unsigned);
            }
        }
    }

    public sealed class Marker
    {
    }

    /// <summary>The installer that the test's copy of this assembly brings into the program folder.</summary>
    public sealed class MarkerInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store) => container.Register(Component.For<Marker>());
    }
}
