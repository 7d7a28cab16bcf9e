/*
 * Checks that a VectorGeneratorNode added to an object store copies its provider's vectors into a
 * child DataAnalysisNode. It also checks that RefreshVectorGeneratorTransaction updates that node
 * after the provider's vectors change. The stub factory, extension manager and analyzer factory
 * supply the node's and the repository's dependencies without loading anything. A refresh whose
 * name filter finds no generator records an InvalidOperationException as its error cause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Transactions;
using DortaTor.Vector.Common.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Vector.Common.Tests
{
    public class VectorGeneratorNodeTests
    {
        private sealed class NoAnalyzers : IAnalyzerFactory
        {
            public ISampleAnalyzer GetAnalyzer(string extensionId) => throw new NotSupportedException();

            public void ReleaseAnalyzer(ISampleAnalyzer analyzer)
            {
            }
        }

        private sealed class NoExtensions : ExtensionPointManager
        {
            protected override IEnumerable<Extension> DoLoadExtensions(IPlugin plugin) => Enumerable.Empty<Extension>();

            protected override bool DoUnloadExtensions(IPlugin plugin) => true;
        }

        private sealed class NoFactory : IGenericFactory
        {
            public TService Create<TService>() => throw new NotSupportedException();

            public TService GetById<TService>(string id) => throw new NotSupportedException();

            public void Release<TService>(TService instance)
            {
            }
        }

        /// <summary>Hands on the vectors it holds, as the generator's hosted control does.</summary>
        private sealed class Provider : IDataVectorProvider
        {
            public event EventHandler VectorsChanged;

            public ComplexDataVectorPair[] Pairs { get; set; }

            public IEnumerable<IDataVector> Vectors => this.Pairs.Select(p => p.InPhase);

            public IEnumerable<ComplexDataVectorPair> ComplexVectors => this.Pairs;
        }

        private static ComplexDataVectorPair Real(int displayIndex, params double[] data)
        {
            var vector = new DataGenerated { DisplayIndex = displayIndex, Resolution = 16 };
            vector.DataNeeded += () => data;
            vector.SetCount(data.Length);
            // A single vector makes a real pair with no quadrature half.
            return new ComplexDataVectorPair(vector);
        }

        [Fact]
        public void RefreshingTheVectorGeneratorPutsItsCurrentVectorsIntoItsAnalysisNode()
        {
            // The manager is created before any transaction runs and is not kept. The later
            // ExecuteTransaction calls go through the type itself.
            new TransactionManager(new TransactionBroker(new NoFactory(), null, new TransactionPropertyParser()), new NoPolling());
            var cache = new PluginXmlCache();
            var generator = new VectorGeneratorNode(new PluginRepository(new NugetPackagePluginFactory(cache), null, new NoExtensions(), cache), new NoAnalyzers());
            var store = new ObjectStore();
            store.AddAsChild(generator);
            var provider = new Provider { Pairs = new[] { Real(1, 1, 2) } };
            // Hooking up the provider creates the analysis child and fills it with the current
            // vectors at once, as the next two lines check.
            generator.InitVectorProvider(provider);
            var analysis = generator.Children.OfType<DataAnalysisNode>().Single();
            Assert.NotNull(analysis.ActiveData.GetSeries<ISampleData>("VectorGenerator.1", "RawSamples"));

            // Swapping the pairs raises no event, so the three-sample series checked below can
            // only come from the refresh.
            provider.Pairs = new[] { Real(2, 3, 4, 5) };
            // The wildcard filter "Vec*" finds the generator when searched from the store's root,
            // while "Tones*" below finds nothing.
            var refresh = new RefreshVectorGeneratorTransaction { Context = store.RootNode, NameFilter = "Vec*" };
            TransactionManager.ExecuteTransaction(refresh);

            Assert.False(refresh.HasException);
            Assert.Equal(3, analysis.ActiveData.GetSeries<ISampleData>("VectorGenerator.2", "RawSamples").SampleCount);

            var missing = new RefreshVectorGeneratorTransaction { Context = store.RootNode, NameFilter = "Tones*" };
            TransactionManager.ExecuteTransaction(missing);
            // A failed refresh does not throw out of ExecuteTransaction. Instead the error is kept
            // on the transaction as ErrorCause.
            Assert.IsType<InvalidOperationException>(missing.ErrorCause);
        }
    }
}
