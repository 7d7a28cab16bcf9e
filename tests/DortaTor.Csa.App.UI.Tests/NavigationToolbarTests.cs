/*
 * A Windsor container is wired with an object store of three top-level nodes, a view store, the
 * navigation service, the navigation transactions and the toolbar view model. Local classes supply
 * views, nodes, tabs and the docking adapter. The view provider supports every node but one named
 * Hidden, so that node has no view and no breadcrumb. The first test navigates through the service
 * and through the toolbar's breadcrumb path, and checks that both agree with the adapter's active
 * tab. The second test checks that a macro line finds the side-by-side navigation transaction by
 * its component name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using DortaTor.Csa.App.UI.ViewModels;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.Evaluation.UI.MemoryMap.Transactions;
using DortaTor.Csa.Evaluation.UI.Models;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.UI.Navigation;
using DortaTor.Csa.UI.Navigation.Interfaces;
using DortaTor.Csa.UI.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.App.UI.Tests
{
    /// <summary>
    /// The navigation toolbar's breadcrumbs, over the object store, view store, navigation service and navigation
    /// transactions under the services and names that the app, UI and evaluation installers give them; the docking and
    /// the view provider are the test's own.
    /// </summary>
    public sealed class NavigationToolbarTests : IDisposable
    {
        private readonly WindsorContainer container = new WindsorContainer();
        private readonly ObjectStore store = new ObjectStore();
        private readonly Docking docking = new Docking();

        public NavigationToolbarTests()
        {
            // Three children of the store root; only those the view provider supports are expected
            // among the breadcrumb children.
            this.store.AddAsChild(new Node("System"));
            this.store.AddAsChild(new Node("Board"));
            this.store.AddAsChild(new Node("Hidden"));
            this.container.InitializeTypeFactory();
            // The collection resolver lets a component that takes an array or enumerable receive
            // every registered implementation; true allows an empty collection.
            this.container.Kernel.Resolver.AddSubResolver(new CollectionResolver(this.container.Kernel, true));
            // ViewStore is registered under both INavigationResolver and its own type, so both
            // services resolve to the one singleton instance.
            this.container.Register(
                Component.For<ObjectStore>().Instance(this.store),
                Component.For<IDockingAdapter>().Instance(this.docking),
                Component.For<ViewProviderBase>().Instance(new Provider("Hidden")),
                Component.For<INavigationResolver, ViewStore>().ImplementedBy<ViewStore>(),
                Component.For<NavigateToPathTransaction>().Named("navigate.topath"),
                // Under both names, as the evaluation installer registers it (it names WPF views, so it cannot run here).
                Component.For<NavigateToChipAndMemoryMapTransaction>().Named("navigate.tochipandmm"),
                Component.For<NavigateToChipAndMemoryMapTransaction>().Named(typeof(NavigateToChipAndMemoryMapTransaction).ComponentName()),
                Component.For<NavigationService>(),
                Component.For<NavigationToolbarViewModel>());
            // The manager is not kept, so only what its constructor does matters here; its broker
            // gets the factory from this container, after the registrations above.
            new TransactionManager(new TransactionBroker(this.container.Resolve<IGenericFactory>(), null, new TransactionPropertyParser()), new NoPolling());
        }

        public void Dispose() => this.container.Dispose();

        [Fact]
        public void BreadcrumbsListTheViewableObjectsFollowNavigationAndNavigateWhenChosen()
        {
            var toolbar = this.container.Resolve<NavigationToolbarViewModel>();
            var navigation = this.container.Resolve<NavigationService>();

            // Hidden is absent because the provider rejects it, and the expected sequence matches
            // the order the nodes were added.
            Assert.Equal(new[] { "System", "Board" }, toolbar.Children.Select(c => c.Header));

            // The navigation uses the object path, yet the breadcrumb shows Start where the path
            // has Root, e.g. Root::System becomes Start\System.
            navigation.NavigateTo("Root::System", NavigationMode.NewTab);
            Assert.Equal(@"Start\System", toolbar.BreadcrumbPath);
            Assert.False(toolbar.ShowChipAndMemoryMapSideBySide.Command.IsEnabled);

            // Setting the breadcrumb path is itself a navigation: the adapter's active tab
            // switches to the Board view.
            toolbar.BreadcrumbPath = @"Start\Board";

            // ViewId is the node path that View takes from GetPath, so it names the object that
            // was navigated to.
            Assert.Equal("Root::Board", this.docking.ActiveTab.View.ViewId);
            Assert.Equal(@"Start\Board", toolbar.BreadcrumbPath);
        }

        [Fact]
        public void ARecordedLineFindsTheSideBySideNavigationByItsComponentName()
        {
            // As a macro or script names it, played before the toolbar has asked for it by its fixed name.
            var line = new MacroCommand(typeof(NavigateToChipAndMemoryMapTransaction).ComponentName() + "();");

            Assert.IsType<NavigateToChipAndMemoryMapTransaction>(line.Transaction);
        }
    }

    /// <summary>Gives every node a work view, except the names listed, as the content view factories do.</summary>
    internal sealed class Provider : ViewProviderBase
    {
        private readonly string[] without;

        public Provider(params string[] without)
        {
            this.without = without;
        }

        /// <summary>
        /// A node is supported unless its name is in the exclusion list; with no names given, every
        /// node is supported.
        /// </summary>
        public override bool Supports(IObjectNode objectNode) => !this.without.Contains(objectNode.Name);

        public override IWorkView GetView(IObjectNode objectNode) => new View(objectNode);
    }

    /// <summary>The work view of one object.</summary>
    internal sealed class View : IWorkView, IObjectNodeView
    {
        public View(IObjectNode objectNode)
        {
            this.ObjectNode = objectNode;
            this.ViewId = objectNode.GetPath();
        }

        public IObjectNode ObjectNode { get; set; }

        /// <summary>
        /// The header is the view id, so each tab header equals the object's path, e.g.
        /// Root::Board.
        /// </summary>
        public string Header => this.ViewId;

        public string ViewId { get; }

        public void Open()
        {
        }

        public void Close()
        {
        }
    }

    internal sealed class Node : ObjectNode<IObjectNode, IObjectNode>
    {
        public Node(string name)
        {
            this.SetName(name);
        }
    }

    internal sealed class Tab<T> : ITab<T>
        where T : ITabView
    {
        public string Header { get; set; }

        public TabState TabState { get; set; }

        public T View { get; set; }
    }

    /// <summary>Stands in for the main window's docking adapter: tabs in lists, the same events.</summary>
    internal sealed class Docking : IDockingAdapter
    {
        private ITab<ITabView> activeTab;

        public event EventHandler<EventArgs> ActiveTabChanged;

        public event EventHandler<EventArgs<ITab<ITabView>>> TabAdded;

        public event EventHandler<TabClosedEventArgs> TabClosed;

        public List<Tab<IWorkView>> Work { get; } = new List<Tab<IWorkView>>();

        public List<Tab<IToolView>> Tools { get; } = new List<Tab<IToolView>>();

        public List<IWorkView> SplitViews { get; } = new List<IWorkView>();

        public List<TabDockPosition> ToolPositions { get; } = new List<TabDockPosition>();

        public ITab<ITabView> ActiveTab
        {
            get => this.activeTab;
            // Every assignment raises ActiveTabChanged, even when the same tab is set again.
            set
            {
                this.activeTab = value;
                this.ActiveTabChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public object DataContent => null;

        public IEnumerable<ITab<IToolView>> ToolTabs => this.Tools;

        public IEnumerable<ITab<IWorkView>> WorkspaceTabs => this.Work;

        public void AddToolTab(IToolView toolView, TabDockPosition position)
        {
            var tab = new Tab<IToolView> { View = toolView };
            this.Tools.Add(tab);
            this.ToolPositions.Add(position);
            this.TabAdded?.Invoke(this, new EventArgs<ITab<ITabView>>(tab));
        }

        public void AddWorkspaceTab(TabState tabState, IWorkView workView)
        {
            var tab = new Tab<IWorkView> { View = workView, TabState = tabState };
            this.Work.Add(tab);
            this.TabAdded?.Invoke(this, new EventArgs<ITab<ITabView>>(tab));
        }

        /// <summary>
        /// A floating tab is kept as an ordinary workspace tab; the screen and maximize flags are
        /// ignored.
        /// </summary>
        public void AddFloatingWorkspaceTab(TabState tabState, IWorkView workView, bool openOnSecondScreen, bool maximizeTab) => this.AddWorkspaceTab(tabState, workView);

        /// <summary>
        /// A split view is recorded in SplitViews and also added as a normal tab, so TabAdded fires
        /// once for it.
        /// </summary>
        public void AddWorkspaceSplitTab(TabState tabState, IWorkView workView)
        {
            this.SplitViews.Add(workView);
            this.AddWorkspaceTab(tabState, workView);
        }

        public void RemoveTab(string viewId) => throw new NotSupportedException();

        /// <summary>
        /// Removes every tab showing this view, then raises TabClosed even if no tab matched.
        /// </summary>
        public void RemoveWorkspaceTab(IWorkView workView)
        {
            this.Work.RemoveAll(t => t.View == workView);
            this.TabClosed?.Invoke(this, new TabClosedEventArgs(workView));
        }

        public void RemoveToolTab(IToolView toolView) => throw new NotSupportedException();

        /// <summary>
        /// The tab must be a Tab&lt;IWorkView&gt;, or the cast throws InvalidCastException; no
        /// event is raised for the swap.
        /// </summary>
        public void ReplaceWorkView(ITab<IWorkView> tab, IWorkView workView) => ((Tab<IWorkView>)tab).View = workView;

        public string GetLayout() => throw new NotSupportedException();

        public void SetLayout(string layoutXml) => throw new NotSupportedException();
    }
}
