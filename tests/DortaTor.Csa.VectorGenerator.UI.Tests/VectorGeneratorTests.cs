using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Events;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.VectorGenerator.Interfaces;
using DortaTor.Csa.VectorGenerator.UI.ViewModels;
using DortaTor.Csa.VectorGenerator.UI.ViewProviders;
using Xunit;

namespace DortaTor.Csa.VectorGenerator.UI.Tests
{
    public class VectorGeneratorTests
    {
        [Fact]
        public void AVectorBlockSetsItsParametersRebuildsTheVectorAndAsksForItsPreview()
        {
            var vector = new RampVector();
            var block = new VectorBlockViewModel(vector, new EventMediator(), null, null);
            var changed = new List<string>();
            block.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            IVectorBuilder previewed = null;
            block.VectorPreviewed += (s, e) => previewed = e.VectorBuilder;

            var length = (DeviceParameterViewModel<int>)block.Parameters.Single();
            Assert.Equal("Number of samples", length.ParameterName);
            Assert.Equal(8, vector.VectorData.Length);

            length.ParameterValue = 16;
            Assert.Equal(Enumerable.Range(0, 16).Select(i => (double)i), vector.VectorData);
            Assert.Contains(nameof(block.HasBuildError), changed);

            // A failed build is thrown back to the widget, shows its error and leaves nothing to preview.
            Assert.Throws<InvalidOperationException>(() => length.ParameterValue = -1);
            Assert.True(block.HasBuildError);
            Assert.False(block.PreviewVectorCommand.CanExecute(null));

            length.ParameterValue = 4;
            Assert.False(block.HasBuildError);
            block.PreviewVectorCommand.Execute(null);
            Assert.Same(vector, previewed);
        }

        [Fact]
        public void TheViewFactoryGivesTheVectorGeneratorNodeToItsRegisteredView()
        {
            var views = new Views();
            var factory = new VectorGeneratorViewFactory(views);
            var node = new VectorGeneratorSubSystem(new NoVectors());

            Assert.True(factory.HasView(node));
            Assert.False(factory.HasView(new RampVector()));
            var view = (View)factory.GetView(node);
            Assert.Equal("workview.vectorgenerator", views.RequestedId);
            Assert.Same(node, view.ObjectNode);

            factory.ReleaseView(view);
            Assert.Same(view, views.Released);
        }

        /// <summary>A vector type as the vector plug-ins write one: a ramp of "Number of samples" samples.</summary>
        private sealed class RampVector : VectorBuilderBase<double[]>
        {
            public RampVector()
            {
                this.Name = "Ramp";
                this.InternalParameters.Add(new VectorParameter<int>("Number of samples", 8));
            }

            protected override double[] DoBuildVector()
            {
                int count = (int)this.Parameters.First(p => p.Name == "Number of samples").Data;
                return Enumerable.Range(0, count).Select(i => (double)i).ToArray();
            }
        }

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
