/*
 * Drives NavigationService and ViewStore against the Docking fake and an ObjectStore with the
 * children System, Board and Hidden; in some tests the view provider refuses Hidden. The tests
 * cover per-tab history with back and forward transactions, reuse of an open tab, docking beside
 * the document, recovery after a failing Navigated handler, viewability rules, removal of an item
 * when its tab closes, and a remote RUN command. xUnit creates a new instance for each test, so
 * every test starts with a fresh store and docking fake.
 */
using System;
using System.Linq;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.Evaluation.Remoting;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Tests;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.UI.Navigation;
using DortaTor.Csa.UI.Transactions;
using Xunit;

namespace DortaTor.Csa.UI.Tests
{
    public class NavigationTests
    {
        private readonly ObjectStore store = new ObjectStore();
        private readonly Docking docking = new Docking();

        public NavigationTests()
        {
            // Needed before TransactionManager.ExecuteTransaction is used below.
            Transactions.Start();
            this.store.AddAsChild(new Node("System"));
            this.store.AddAsChild(new Node("Board"));
            this.store.AddAsChild(new Node("Hidden"));
        }

        [Fact]
        public void NavigatingInTheCurrentTabReplacesItsViewAndBackAndForwardFollowItsHistory()
        {
            var views = new ViewStore(this.store, new[] { new Provider("Hidden") }, this.docking);
            var navigation = new NavigationService(this.docking, views);
            var navigated = 0;
            navigation.Navigated += (s, e) => navigated++;

            // The first navigation opens a tab with nothing behind it in its history, so going
            // back is not yet possible.
            navigation.NavigateTo("Root::System", NavigationMode.NewTab);
            Assert.False(navigation.CanNavigateBack);
            // CurrentTab replaces the view in the open tab instead of adding a tab, so Work still
            // holds a single tab while its history grows to two entries.
            navigation.NavigateTo("Root::Board", NavigationMode.CurrentTab);

            Assert.Equal("Root::Board", this.docking.Work.Single().View.ViewId);
            Assert.True(navigation.CanNavigateBack);
            Assert.False(navigation.CanNavigateForward);
            Assert.Equal("Root::Board", navigation.CurrentItem.History.CurrentPath);
            // Only a lower bound is asserted, so extra Navigated events per navigation do not fail
            // the test.
            Assert.True(navigated >= 2);

            // Going back runs as a transaction through the static manager. It returns the same tab
            // to Root::System and leaves Root::Board ahead as forward history.
            TransactionManager.ExecuteTransaction(new NavigateBackwardTransaction(navigation));
            Assert.Equal("Root::System", this.docking.Work.Single().View.ViewId);
            Assert.False(navigation.CanNavigateBack);
            Assert.True(navigation.CanNavigateForward);

            TransactionManager.ExecuteTransaction(new NavigateForwardTransaction(navigation));
            Assert.Equal("Root::Board", this.docking.Work.Single().View.ViewId);
            Assert.True(navigation.CanNavigateBack);
            Assert.False(navigation.CanNavigateForward);
        }

        [Fact]
        public void ARemoteCommandRunsANavigationTransactionByItsScriptName()
        {
            var navigation = new NavigationService(this.docking, new ViewStore(this.store, new[] { new Provider() }, this.docking));
            navigation.NavigateTo("Root::System", NavigationMode.NewTab);
            navigation.NavigateTo("Root::Board", NavigationMode.CurrentTab);
            // InitializeTypeFactory prepares the container so that IGenericFactory can be resolved
            // from it below.
            var container = new WindsorContainer().InitializeTypeFactory();
            // The registered instances supply what the navigation transactions need when the
            // container builds them.
            container.Register(Component.For<NavigationService>().Instance(navigation), Component.For<ObjectStore>().Instance(this.store));
            // The navigation transactions, copied from UIInstaller (it names WPF views, so it cannot be installed here).
            container.Register
                (
                    Component.For<NavigateToPathTransaction>().Named("navigate.topath"),
                    Component.For<NavigateForwardTransaction>().Named("navigate.forward"),
                    Component.For<NavigateBackwardTransaction>().Named("navigate.backward"),
                    // Scripts and remote commands ask for them by their component names.
                    Component.For<NavigateToPathTransaction>().Named(typeof(NavigateToPathTransaction).ComponentName()),
                    Component.For<NavigateForwardTransaction>().Named(typeof(NavigateForwardTransaction).ComponentName()),
                    Component.For<NavigateBackwardTransaction>().Named(typeof(NavigateBackwardTransaction).ComponentName()),
                    Component.For<NavigateToRelativePathTransaction>().Named(typeof(NavigateToRelativePathTransaction).ComponentName()));
            // This broker resolves transactions by name from the container set up above.
            var broker = new TransactionBroker(container.Resolve<IGenericFactory>(), null, new TransactionPropertyParser());
            new TransactionManager(broker, new NoPolling());

            // The parser lists the scriptable transactions of the loaded assemblies; Mono loads none of this WPF assembly's
            // types, so its transaction is listed as the parser lists it where WPF loads.
            var parser = new DefaultScriptParser();
            // Without this entry the parser would not know NavigateBackward as a script name in
            // this test run.
            parser.TransactionInfo.Add(new TransactionInfo(typeof(NavigateBackwardTransaction)));

            // RUN NavigateBackward is the script form of the backward transaction, and it should
            // undo the CurrentTab navigation made above.
            var answer = new RequestExecutor(broker, this.store, parser).ProcessRequest(1, "RUN NavigateBackward");

            // The answer text is checked only for the absence of ERROR; the real effect is checked
            // on the docking fake.
            Assert.DoesNotContain("ERROR", answer);
            Assert.Equal("Root::System", this.docking.Work.Single().View.ViewId);
        }

        [Fact]
        public void AViewAlreadyOpenIsActivatedInsteadOfOpenedAgain()
        {
            var views = new ViewStore(this.store, new[] { new Provider() }, this.docking);
            var navigation = new NavigationService(this.docking, views);

            navigation.NavigateTo("Root::System", NavigationMode.NewTab);
            navigation.NavigateTo("Root::Board", NavigationMode.NewTab);
            // Navigating with NewTab to a path that is already open activates its existing tab.
            // The count therefore stays at two, and the current item follows that tab.
            navigation.NavigateTo("Root::System", NavigationMode.NewTab);

            Assert.Equal(2, this.docking.Work.Count);
            Assert.Equal("Root::System", this.docking.ActiveTab.View.ViewId);
            Assert.Equal("Root::System", navigation.CurrentItem.Tab.View.ViewId);
        }

        [Fact]
        public void NavigatingToTheRightDocksTheViewBesideTheDocument()
        {
            var views = new ViewStore(this.store, new[] { new Provider() }, this.docking);
            var navigation = new NavigationService(this.docking, views);

            navigation.NavigateTo("Root::Board", TabDockPosition.Document);
            // Right docks the view as a split beside the document; the fake records it in
            // SplitViews and still counts it in Work.
            navigation.NavigateTo("Root::System", TabDockPosition.Right);

            Assert.Equal("Root::System", this.docking.SplitViews.Single().ViewId);
            Assert.Equal(2, this.docking.Work.Count);
        }

        [Fact]
        public void ADockPositionNavigationThatFailsStillLeavesTabChangesFollowed()
        {
            var views = new ViewStore(this.store, new[] { new Provider() }, this.docking);
            var navigation = new NavigationService(this.docking, views);
            navigation.NavigateTo("Root::System", TabDockPosition.Document);
            // A throwing Navigated handler makes the dock-position navigation fail partway, to
            // check that the service still follows tab changes afterwards.
            EventHandler<EventArgs> failing = (s, e) => throw new InvalidOperationException();
            navigation.Navigated += failing;

            Assert.Throws<InvalidOperationException>(() => navigation.NavigateTo("Root::Board", TabDockPosition.Document));
            navigation.Navigated -= failing;
            // Activating the first tab (Root::System) by hand raises ActiveTabChanged. CurrentItem
            // following that tab shows the service still listens after the failure.
            this.docking.ActiveTab = this.docking.Work.First();

            Assert.Equal("Root::System", navigation.CurrentItem.Tab.View.ViewId);
        }

        [Fact]
        public void ANodeWithoutAViewCannotBeNavigatedTo()
        {
            var views = new ViewStore(this.store, new[] { new Provider("Hidden") }, this.docking);

            // The provider refuses Hidden, so the path is not viewable and Resolve throws
            // NotSupportedException instead of returning a view.
            Assert.False(views.IsViewable("Root::Hidden"));
            Assert.True(views.IsViewable("Root::Board"));
            Assert.Throws<NotSupportedException>(() => views.Resolve("Root::Hidden"));
        }

        [Fact]
        public void ANodeWhoseViewIsNotAllowedIsNotViewable()
        {
            var board = (Node)this.store.GetObject("Root::Board");
            // Even a provider that supports every node is overruled when the node's
            // NavigationControl disallows its view.
            board.NavigationControl.IsViewAllowed = false;
            var views = new ViewStore(this.store, new[] { new Provider() }, this.docking);

            Assert.False(views.IsViewable("Root::Board"));
        }

        [Fact]
        public void ClosingATabOfAViewRemovesItsNavigationItem()
        {
            var views = new ViewStore(this.store, new[] { new Provider() }, this.docking);
            var navigation = new NavigationService(this.docking, views);
            navigation.NavigateTo("Root::Board", NavigationMode.NewTab);

            // Closing the tab through the fake raises TabClosed; the service must then drop the
            // item and clear CurrentItem.
            this.docking.RemoveWorkspaceTab(this.docking.Work.Single().View);

            Assert.Empty(navigation.Items);
            Assert.Null(navigation.CurrentItem);
        }
    }
}
