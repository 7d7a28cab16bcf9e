using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Transactions;
using DortaTor.Csa.Evaluation.Remoting;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Tests;
using DortaTor.Csa.Transactions;
using Xunit;

namespace DortaTor.Csa.App.Installers.Tests
{
    public sealed class CaptureServicesTests
    {
        // A script's ClearStore reaches the data-store transaction by its component name, under which the evaluation
        // installer's capture services (which load without WPF) register it, and clears the captures of a data-analysis node.
        [Fact]
        public void AScriptsClearStoreClearsTheCapturesOfADataAnalysisNode()
        {
            // The container as the application core sets it up.
            var container = new WindsorContainer().InitializeTypeFactory();
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
            EvaluationInstaller.InstallCapture(container);
            var broker = new TransactionBroker(container.Resolve<IGenericFactory>(), null, new TransactionPropertyParser());
            new TransactionManager(broker, new NoPolling());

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
