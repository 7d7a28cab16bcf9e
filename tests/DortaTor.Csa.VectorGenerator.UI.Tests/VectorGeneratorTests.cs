/*
 * Tests the vector generator's tab and view factory. The first test builds a host with the shipped
 * common vector types and the tab's command transactions, then works on a generated-vectors view
 * model. It adds a tone vector, edits its "Record Length" parameter, checks the rebuilt sample
 * count and previews the vector. The second test drives the view factory with a fake factory that
 * records the view id asked for and the view released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.MicroKernel.Registration;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Events;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.Tests;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.VectorGenerator.Interfaces;
using DortaTor.Csa.VectorGenerator.Transactions;
using DortaTor.Csa.VectorGenerator.UI.ViewModels;
using DortaTor.Csa.VectorGenerator.UI.ViewProviders;
using Vector.Tests;
using Xunit;

namespace DortaTor.Csa.VectorGenerator.UI.Tests
{
    public class VectorGeneratorTests
    {
        [Fact]
        public void AVectorOfAShippedTypeIsListedWithItsParametersRebuiltAndPreviewed()
        {
            // The vector generator with the shipped common vector types, and the transactions of the tab's commands.
            var host = new VectorHost("Vector.Common", c => c.Register(
                Component.For<RemoveVectorTransaction>().LifestyleTransient(),
                Component.For<CopyVectorTransaction>().LifestyleTransient(),
                Component.For<ClearAllVectorsTransaction>().LifestyleTransient()));
            new TransactionManager(new TransactionBroker(host.Container.Resolve<IGenericFactory>(), null, new TransactionPropertyParser()), new NoPolling());
            var generated = new GeneratedVectorsViewModel((VectorGeneratorSubSystem)host.Manager.VectorGenerator, new EventMediator(), new NoDialogs(), new NoDialogs());
            // Stays null unless VectorPreviewed fires, so the Assert.Same after the preview
            // command shows the command raised the event with this block's builder.
            IVectorBuilder previewed = null;
            generated.VectorPreviewed += (s, e) => previewed = e.VectorBuilder;

            var tone = host.Add("Common.SingleToneVector", "Tone");
            var block = generated.VectorBlocks.Single();
            Assert.Same(tone, block.Vector);
            // The cast fails unless the block exposes this parameter as an int-typed device
            // parameter view model.
            var length = (DeviceParameterViewModel<int>)block.Parameters.Single(p => p.ParameterName == "Record Length");

            // Setting the value rebuilds the vector, so SampleCount follows it: 1000 in, 1000
            // samples out, with no build error.
            length.ParameterValue = 1000;
            Assert.Equal(1000, ((ISampleData)tone.VectorData).SampleCount);
            Assert.False(block.HasBuildError);
            block.PreviewVectorCommand.Execute(null);
            Assert.Same(tone, previewed);
        }

        [Fact]
        public void TheViewFactoryGivesTheVectorGeneratorNodeToItsRegisteredView()
        {
            // The fake factory stands in for the view container, so the test can read back the id
            // requested and the instance released.
            var views = new Views();
            var factory = new VectorGeneratorViewFactory(views);
            // An empty repository is enough to build the subsystem node that the factory is asked
            // about.
            var node = new VectorGeneratorSubSystem(new NoVectors());

            Assert.True(factory.HasView(node));
            var view = (View)factory.GetView(node);
            Assert.Equal("workview.vectorgenerator", views.RequestedId);
            Assert.Same(node, view.ObjectNode);

            factory.ReleaseView(view);
            Assert.Same(view, views.Released);
        }

        /// <summary>
        /// Repository with no vector types: the collection is empty, the change event is never
        /// raised, and both lookups return null.
        /// </summary>
        private sealed class NoVectors : IVectorRepository
        {
            public event EventHandler VectorCollectionChanged;

            public IEnumerable<Evaluation.IComponentInfo> VectorInfoCollection => Enumerable.Empty<Evaluation.IComponentInfo>();

            public VectorLoader GetLoader(string componentId) => null;

            public IVectorBuilder CreateVectorBuilder(string id) => null;
        }

        private sealed class View : IObjectNodeView
        {
            public IObjectNode ObjectNode { get; set; }
        }

        /// <summary>
        /// GetById records the id and returns a new View whatever T is; the cast throws if T cannot
        /// hold a View. Release keeps the last instance, and Create is refused.
        /// </summary>
        private sealed class Views : IGenericFactory
        {
            public string RequestedId { get; private set; }

            public object Released { get; private set; }

            public T GetById<T>(string id)
            {
                this.RequestedId = id;
                return (T)(object)new View();
            }

            public void Release<T>(T instance) => this.Released = instance;

            public T Create<T>() => throw new NotSupportedException();
        }
    }
}

