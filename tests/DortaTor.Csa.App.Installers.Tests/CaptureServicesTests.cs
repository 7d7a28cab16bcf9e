using System.Linq;
using System.Reflection;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Chips.Data.Transactions;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Transactions;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Remoting;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.Tests;
using DortaTor.Csa.Transactions;
using Xunit;

namespace DortaTor.Csa.App.Installers.Tests
{
    public sealed class CaptureServicesTests
    {
        // The script and remote-control parser asks the broker for each scriptable capture, data-store, analysis and
        // custom-spur transaction by its component name, under which the evaluation installer's capture services (which
        // load without WPF) register it; a script's ClearStore so clears the captures of a data-analysis node.
        [Fact]
        public void ScriptsReachTheCaptureDataAndAnalysisTransactionsByName()
        {
            // The container as the application core sets it up.
            var container = new WindsorContainer().InitializeTypeFactory();
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
            // The file streams that the application installer (which names WPF views) registers for the raw capture to file.
            container.Register(Component.For<IFileStreamProvider>().ImplementedBy<FileStreamProvider>());
            EvaluationInstaller.InstallCapture(container);
            var broker = new TransactionBroker(container.Resolve<IGenericFactory>(), null, new TransactionPropertyParser());
            new TransactionManager(broker, new NoPolling());

            // Scriptable as the parser takes them (it scans every type of the program's assemblies, which Mono cannot
            // load where they name WPF types); context sequences (@Name) are resolved by their node instead.
            var scripted = new[] { typeof(DataCaptureToStoreTransaction), typeof(ClearStoreTransaction), typeof(AddCustomSpurTransaction) }
                .SelectMany(t => t.Assembly.GetTypes())
                .Where(t => (t.GetCustomAttribute<TransactionAttribute>()?.IsScriptable ?? false) && !t.IsAbstract
                    && typeof(Transaction).IsAssignableFrom(t) && !typeof(DeviceSequenceTransaction).IsAssignableFrom(t))
                .ToList();
            Assert.Equal(24, scripted.Count);
            Assert.All(scripted, type => Assert.IsType(type, broker.Create<Transaction>(new TransactionInfo(type).ComponentName)));

            var node = new DataAnalysisNode(new DataAnalysisNodeDependencies(container.Resolve<IAnalyzerFactory>()));
            node.Add(new DataSet { Name = "Capture 1" });
            var clear = broker.Create<Transaction>(new TransactionInfo(typeof(ClearStoreTransaction)).ComponentName);
            ((IContextAware)clear).Context = node;
            TransactionManager.ExecuteTransaction(clear);
            clear.TryThrow();
            Assert.Empty(node.History);
        }
    }
}
