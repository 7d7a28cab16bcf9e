/*
 * Builds an ADA2200 board host with four content view factories and one named view per kind of
 * node, then hangs a wizard node and a data analysis node under the board. A local function asks
 * the factories, in the order ResolveAll returns them, for a view of each node, and the test
 * checks which named view comes back. A work view provider over the same factories must find no
 * view for the chip's device.
 */
using System.Linq;
using Castle.MicroKernel.Registration;
using DortaTor.Csa.Evaluation.Chips.CustomNodes;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.CustomNodes;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.UI.ViewProviders;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.UI.Data.ViewProviders;
using DortaTor.Csa.Evaluation.UI.Extensions;
using DortaTor.Csa.Evaluation.UI.ViewProviders;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.UI.Management;
using Xunit;

namespace Boards.Tests
{
    public class ViewLookupTests
    {
        [Fact]
        public void EachNodeOfABoardGetsTheWorkViewOfTheFirstFactoryThatCanShowIt()
        {
            // Of the content view factories that the evaluation and UI installers register, those for a board, its wizards
            // and its analysis, in the installers' order; the views (WPF) are stand-ins under the names the factories ask for.
            var host = BoardHost.Load(
                c => c.Register(
                    Component.For<IContentViewFactory>().ImplementedBy<SubDeviceViewFactory>(),
                    Component.For<ExtensionPoint, IContentViewFactory>().ImplementedBy<ComponentViewExtensionPoint>(),
                    Component.For<IContentViewFactory>().ImplementedBy<WizardNodeViewFactory>(),
                    Component.For<IContentViewFactory>().ImplementedBy<AnalysisViewFactory>(),
                    ViewNamed("Board.ADA2200.ADA2200EvalView"),
                    ViewNamed("workview.wizardnode"),
                    ViewNamed("workview.analysis")),
                "Chip.ADA2200",
                "Board.ADA2200");
            var board = host.Board("ADA2200");
            // The wizard node and the analysis node take the board as parent, so all three nodes
            // belong to the same board.
            var wizards = new WizardNode(new WizardNodeInfo()) { Parent = board };
            // The analysis node's dependencies get an analyzer extension point built on the
            // container's generic factory.
            var analysis = new DataAnalysisNode(new DataAnalysisNodeDependencies(new SampleAnalyzerExtensionPoint(host.Container.Resolve<IGenericFactory>()))) { Parent = board };
            var factories = host.Container.ResolveAll<IContentViewFactory>();
            // The provider wraps the same list of factories and is used only for the final check
            // on the chip's device.
            var provider = new WorkViewProvider(factories);

            // The first factory whose Supports accepts the node builds the view, so an earlier
            // factory wins over a later one that also supports the node; First throws if no
            // factory supports it.
            object ViewOf(IObjectNode node) => factories.First(f => f.Supports(node)).GetView(node);

            // Each cast to View holds only if the factory resolved one of the ViewNamed
            // registrations, and Name then tells which registration it was.
            Assert.Equal("Board.ADA2200.ADA2200EvalView", ((View)ViewOf(board)).Name);
            Assert.Equal("workview.wizardnode", ((View)ViewOf(wizards)).Name);
            Assert.Equal("workview.analysis", ((View)ViewOf(analysis)).Name);
            // The chip has no device view (no device block) and no view of its own.
            Assert.False(provider.Supports(board.Children.OfType<IDevice>().Single()));
        }

        /// <summary>
        /// Registers a transient View under the given component name and passes the same name to
        /// the constructor's "name" parameter, so each resolved view reports the name it was
        /// registered under.
        /// </summary>
        private static IRegistration ViewNamed(string name) =>
            Component.For<IObjectNodeView>().ImplementedBy<View>().Named(name).DependsOn(Dependency.OnValue("name", name)).LifestyleTransient();

        private sealed class View : IObjectNodeView
        {
            public View(string name)
            {
                this.Name = name;
            }

            public string Name { get; }

            public IObjectNode ObjectNode { get; set; }
        }
    }
}
