/*
 * Builds a vector repository from one extension that declares a ramp vector type, then tests
 * VectorGeneratorManager, VectorGeneratorSubSystem, the session element and the vector
 * transactions against it. TypeFactory answers every id with a new RampVector, and the extension's
 * configuration supplies the ramp's name and its one integer parameter, whose default is 8.
 * Execute builds a fresh transaction manager for each transaction it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Package;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Plugins.Extensions.Serialization;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.VectorGenerator.Interfaces;
using DortaTor.Csa.VectorGenerator.Sessions;
using DortaTor.Csa.VectorGenerator.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.VectorGenerator.Tests
{
    public class VectorGeneratorTests
    {
        /// <summary>The vector description a plug-in declares in its extension configuration.</summary>
        private const string Description =
            "<Vector xmlns='DortaTor/Csa/VectorGenerator/VectorRepository.xsd'>" +
            "<!-- a ramp -->" +
            "<Info Name='Ramp'><Description>A ramp</Description></Info>" +
            "<Parameters><Parameter Name='Number of samples' Type='Integer' DefaultData='8' Widget='TextBox' /></Parameters>" +
            "</Vector>";

        /// <summary>The smallest vector type: a ramp as long as its "Number of samples" parameter.</summary>
        public sealed class RampVector : VectorBuilderBase<double[]>
        {
            /// <summary>
            /// Reads the "Number of samples" parameter and produces 0, 1, and so on up to one less
            /// than that count. The default 8 gives the eight values 0 to 7, and 3 gives 0, 1, 2.
            /// First throws if the parameter is missing.
            /// </summary>
            protected override double[] DoBuildVector()
                => Enumerable.Range(0, (int)Parameters.First(p => p.Name == "Number of samples").Data).Select(i => (double)i).ToArray();
        }

        /// <summary>Creates the implementation type an extension names, as the plug-in container does.</summary>
        private sealed class TypeFactory : ITypeFactory<IVectorBuilder>
        {
            /// <summary>
            /// Ignores the id, so every vector type resolves to a new RampVector.
            /// </summary>
            public IVectorBuilder GetById(string id) => new RampVector();

            public void Release(IVectorBuilder instance)
            {
            }
        }

        /// <summary>
        /// Only the plug-in id is set; the other members return null, false, true or defaults.
        /// </summary>
        private sealed class Plugin : IPlugin
        {
            public IEnumerable<IPlugin> Dependencies => null;
            public string PluginId => "Test.Vectors";
            public string PluginPath => null;
            public string ExtensionsPath => null;
            public PluginPresence Presence => default(PluginPresence);
            public PluginLoadStatus LoadStatus => default(PluginLoadStatus);
            public PluginRepository Repository => null;
            public IEnumerable<Extension> Extensions => null;
            public IEnumerable<string> AssemblyPaths => null;
            public IEnumerable<AssemblyReference> AssemblyReferences => null;
            public string PackageId => PluginId;
            public string PackageName => null;
            public string PackageTitle => null;
            public string PackageAuthors => null;
            public string PackageCopyright => null;
            public string PackageReleaseNotes => null;
            public string SemanticPackageVersion => null;
            public bool IsPrerelease => false;
            public string PackageDescription => null;
            public string PackageDependencies => null;
            public string PackagePublished => null;
            public PackageTags PackageTags => null;
            public bool ValidateDependencyVersion(string dependencyId, string dependencyVersion) => true;
        }

        private sealed class VectorExtension : Extension
        {
            /// <summary>
            /// Service and implementation are given as assembly-qualified names, and the XML
            /// description is parsed into the extension's configuration element.
            /// </summary>
            public VectorExtension(string id, string configuration)
                : base(new Plugin(), new ExtensionProperties
                {
                    Id = id,
                    Service = typeof(IVectorBuilder).AssemblyQualifiedName,
                    Implementation = typeof(RampVector).AssemblyQualifiedName,
                    Configuration = new ExtensionConfigurationProperties { Any = XElement.Parse(configuration) },
                })
            {
            }
        }

        /// <summary>
        /// The factory handed to the transaction broker creates nothing; the transactions run here
        /// receive what they need through their constructors.
        /// </summary>
        private sealed class NoFactory : IGenericFactory
        {
            public TService Create<TService>() => throw new NotSupportedException();

            public TService GetById<TService>(string id) => throw new NotSupportedException();

            public void Release<TService>(TService instance)
            {
            }
        }

        /// <summary>Creates a generator over the repository, as the program's container does for a session.</summary>
        private sealed class Generators : IGenericFactory
        {
            private readonly IVectorRepository repository;

            public Generators(IVectorRepository repository) => this.repository = repository;

            /// <summary>
            /// Every Create call returns a new subsystem over the same repository, whatever
            /// TService is; the cast throws if TService is not a type the subsystem can be cast to.
            /// </summary>
            public TService Create<TService>() => (TService)(object)new VectorGeneratorSubSystem(this.repository);

            public TService GetById<TService>(string id) => throw new NotSupportedException();

            public void Release<TService>(TService instance)
            {
            }
        }

        private static VectorRepository Repository()
        {
            var repository = new VectorRepository(new VectorBuilderFactory(new TypeFactory()));
            // Processing the extension registers the ramp type described by its configuration.
            repository.Process(new VectorExtension("IIOConsole.Vector.Ramp", Description));
            return repository;
        }

        private static void Execute(Transaction transaction)
        {
            // Builds a new manager for each call, on a broker whose factory creates nothing.
            new TransactionManager(new TransactionBroker(new NoFactory(), null, new TransactionPropertyParser()), new NoPolling());
            TransactionManager.ExecuteTransaction(transaction);
        }

        [Fact]
        public void TheManagerOpensAGeneratorThatCreatesAVectorFromARegisteredTypeAndListsIt()
        {
            var store = new ObjectStore();
            var manager = new VectorGeneratorManager(store);
            var repository = Repository();
            manager.VectorGenerator = new VectorGeneratorSubSystem(repository);
            // Assigning the subsystem also adds it to the children of the store's root.
            Assert.Contains(manager.VectorGenerator, store.RootNode.Children);

            // The first argument picks the vector type and the second names the vector; the
            // default parameter gives eight samples.
            var vector = (RampVector)manager.VectorGenerator.LoadVectorBuilder("Misc.Ramp", "Ramp A");
            Assert.Equal("Ramp", vector.Info.Name);
            Assert.Equal(8, vector.VectorData.Length);

            var list = new ListGeneratedVectorsTransaction(manager);
            Execute(list);
            Assert.Equal(new[] { "Ramp A" }, list.Result);

            var ids = new ListVectorExtensionIdsTransaction(repository);
            Execute(ids);
            // The repository lists the type as Misc.Ramp, not under the extension id it was
            // registered from.
            Assert.Equal(new[] { "Misc.Ramp" }, ids.Result);
        }

        [Fact]
        public void ASavedSessionRestoresItsVectorsWithTheirParameters()
        {
            var repository = Repository();
            var manager = new VectorGeneratorManager(new ObjectStore());
            var session = new VectorGeneratorSessionElement("VectorGenerator", 0, manager, new Generators(repository));
            // Opening without a saved element gives the manager a new generator made by
            // Generators.
            session.Open();
            var saved = manager.VectorGenerator.LoadVectorBuilder("Misc.Ramp", "Short ramp");
            ((IDeviceParameter<int>)saved.Parameters.First()).Data = 3;
            var file = new XElement("Session");
            session.Save(file);
            // Close clears the manager's generator, so the restore below has to create a new one.
            session.Close();
            Assert.Null(manager.VectorGenerator);

            // Reopening from the saved element rebuilds the vector with its name and its 3
            // samples.
            session.Open(file);
            var restored = (RampVector)manager.VectorGenerator.VectorBuilders.Single();
            Assert.Equal("Short ramp", restored.Name);
            Assert.Equal(new double[] { 0, 1, 2 }, restored.VectorData);
        }

        [Fact]
        public void ACopyMadeAfterAnEarlierCopyWasRemovedGetsANameOfItsOwn()
        {
            var generator = new VectorGeneratorSubSystem(Repository());
            generator.LoadVectorBuilder("Misc.Ramp", "Ramp A");
            generator.CopyVectorBuilder("Ramp A");
            generator.CopyVectorBuilder("Ramp A");
            // Removing the first copy leaves a gap. A name based only on the count of copies would
            // repeat the surviving copy's name, so the third copy checks that the names stay
            // unique.
            generator.RemoveVectorBuilder("Ramp A - Copy#1");

            generator.CopyVectorBuilder("Ramp A");

            var names = generator.VectorBuilders.Select(v => v.Name).ToList();
            // The original, the remaining copy and the new copy make three vectors, all with
            // different names.
            Assert.Equal(3, names.Count);
            Assert.Equal(names.Count, names.Distinct().Count());
        }

        [Fact]
        public void AddingAVectorOfAnUnknownTypeFailsTheTransaction()
        {
            var manager = new VectorGeneratorManager(new ObjectStore());
            var add = new AddVectorTransaction(manager) { VectorExtensionId = "Misc.Ramp" };
            // Without a generator the transaction fails, and InvalidOperationException is recorded
            // in ErrorCause.
            Execute(add);
            Assert.IsType<InvalidOperationException>(add.ErrorCause);

            manager.VectorGenerator = new VectorGeneratorSubSystem(Repository());
            add = new AddVectorTransaction(manager) { VectorExtensionId = "Misc.Sine" };
            Execute(add);
            // With a generator but an unknown type id, the cause names the missing vector and
            // nothing is added.
            Assert.Contains("Could not find vector Misc.Sine", add.ErrorCause.Message);
            Assert.Empty(manager.VectorGenerator.VectorBuilders);
        }
    }
}
