/*
 * Loads the installed IronPython plug-in into a Windsor container wired like the program's
 * scripting setup, then runs Python files through the script manager inside the test process and
 * checks what they log. The constructor points the IronPython engine row of a fresh scripting
 * configuration at the plug-in's IronPython.dll, registers the core components, builds the
 * transaction manager and loads the plug-in before it resolves the manager. Run writes a script
 * into the instance's temporary folder, adds it as an IronPython script node, executes a
 * RunScriptTransaction on that node and returns the node's non-empty log lines.
 */
using System;
using System.IO;
using System.Linq;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.CastleSupport.Plugins.Extensions;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.Scripting.Transactions;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace Support.IronPython.Tests
{
    /// <summary>
    /// The installed IronPython plug-in, run as the script view runs a script: the script manager adds it and
    /// RunScript runs it in process.
    /// </summary>
    public sealed class IronPythonScriptTests : IDisposable
    {
        /// <summary>
        /// A fresh folder for each test instance, since xUnit builds one instance per test; it
        /// serves both as EXEDIR and as the place the script file is written.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ironpython-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly IScriptManager manager;

        public IronPythonScriptTests()
        {
            // Process-wide, so the folder of the most recently constructed instance wins; the
            // first test expects the runner to hand this value to Python as ACEEXEDIR.
            Environment.SetEnvironmentVariable("EXEDIR", this.folder);

            // The path of the IronPython engine row of the scripting settings, as the user sets it: the engine in the
            // plug-in's folder, beside which the runner looks for the Python library in Lib.
            var pluginFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "bin", "Plugins", "Support.IronPython"));
            var configuration = new ScriptingConfiguration();
            // Single throws unless exactly one engine row has the ID IronPython.
            var engine = configuration.Settings.Items.GetSetting("Script Engines").Items.Single(e => e.GetValue("ID") == "IronPython");
            engine.Items.GetSetting("Path").Value = Path.Combine(pluginFolder, "IronPython.dll");

            var container = new WindsorContainer();
            container.InitializeTypeFactory().InitializeInstanceTracking().InitializeSafeConfigurables();
            // Lets Castle fill collection dependencies with every registered component of the
            // element type, and with an empty collection when there is none.
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
            container.Register(
                Component.For<IXmlCache, PluginXmlCache>().ImplementedBy<PluginXmlCache>().LifestyleSingleton(),
                Component.For<PluginFactoryBase>().ImplementedBy<NugetPackagePluginFactory>(),
                Component.For<ExtensionPointManager>().ImplementedBy<WindsorExtensionPointManager>(),
                Component.For<CompositeExtensionLoader, ILazyComponentLoader>().ImplementedBy<CompositeExtensionLoader>(),
                Component.For<IXElementInfo>().ImplementedBy<EvaluationXElementInfo>(),
                Component.For<ScriptingConfiguration>().Instance(configuration),
                Component.For<ExtensionPoint, ScriptRunnerExtensionPoint>().LifestyleSingleton(),
                Component.For<IScriptManager, ScriptManager>().ImplementedBy<ScriptManager>().LifestyleSingleton(),
                Component.For<RunScriptTransaction>().LifestyleTransient());
            // The instance is not kept: Run reaches the broker and ExecuteTransaction through
            // static TransactionManager members, so this has to happen before any script runs.
            new TransactionManager(new TransactionBroker(container.Resolve<IGenericFactory>(), null, new TransactionPropertyParser()), new NoPolling());
            var repository = new PluginRepository(container.Resolve<PluginFactoryBase>(), null, container.Resolve<ExtensionPointManager>(), container.Resolve<PluginXmlCache>());
            // A null result means the plug-in was not loaded from that folder, and the test fails
            // here rather than at the first run.
            Assert.NotNull(repository.LoadPlugin(new PluginFolderInfo(pluginFolder)));
            // Registered only after the plug-in has loaded, and before the script manager is first
            // resolved below.
            container.Register(Component.For<PluginRepository>().Instance(repository));
            this.manager = container.Resolve<IScriptManager>();
        }

        public void Dispose() => Directory.Delete(this.folder, true);

        private string[] Run(string script)
        {
            var file = Path.Combine(this.folder, "script.py");
            File.WriteAllText(file, script);
            // Every call reuses script.py, overwritten just above; "IronPython" picks the engine
            // by its type ID.
            var node = this.manager.AddScript(new Uri(file), "IronPython");
            var run = TransactionManager.TransactionBroker.Create<RunScriptTransaction>();
            run.Context = node;
            run.InProcess = true;

            TransactionManager.ExecuteTransaction(run);
            run.TryThrow();
            // Empty log lines are dropped so the assertions compare only printed text.
            return node.LogObserver.GetLines(20).Where(l => l.Length > 0).ToArray();
        }

        [Fact]
        public void ScriptRunsInProcessWithTheProgramFolderInItsEnvironment()
        {
            // sum(range(5)) is 0+1+2+3+4 = 10, and print joins its arguments with a space, giving
            // "sum 10".
            var lines = this.Run("import os\nif __name__ == '__main__':\n    print('sum', sum(range(5)))\n    print(os.environ['ACEEXEDIR'])\n");

            Assert.Equal(new[] { "sum 10", this.folder }, lines);
        }

        [Fact]
        public void SyntaxErrorIsReportedWithItsLine()
        {
            var lines = this.Run("x = 1\nprint(x +)\n");

            Assert.Equal("FatalError", lines[0]);
            Assert.Equal("Line Number : 2", lines.Last());
        }
    }
}
