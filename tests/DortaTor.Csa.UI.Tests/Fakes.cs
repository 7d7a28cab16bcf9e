/*
 * Test doubles that stand between the UI services under test and the WPF shell. Docking keeps tabs
 * in plain lists and raises its events synchronously, so tests can assert on the lists and trigger
 * tab changes by hand. Provider creates View objects keyed by node path, so a tab's ViewId equals
 * the path that was navigated to. The factories either look items up in a dictionary or refuse
 * every request. Transactions.Start must run before a test executes transactions through the
 * static TransactionManager members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Management;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.UI.Tests
{
    /// <summary>
    /// Stands in for the docking adapter of the main window (042's RadDockingAdapterView): tabs in lists, the
    /// same events.
    /// </summary>
    internal sealed class Docking : IDockingAdapter
    {
        /// <summary>
        /// Only the ActiveTab setter writes this field.
        /// </summary>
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
            // Raises ActiveTabChanged on every assignment, even when the same tab is set again,
            // which lets tests imitate a user activating a tab.
            set
            {
                this.activeTab = value;
                this.ActiveTabChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public object DataContent => null;

        public IEnumerable<ITab<IToolView>> ToolTabs => this.Tools;

        public IEnumerable<ITab<IWorkView>> WorkspaceTabs => this.Work;

        /// <summary>
        /// A position is appended in step with each tool, so ToolPositions[i] belongs to Tools[i].
        /// </summary>
        public void AddToolTab(IToolView toolView, TabDockPosition position)
        {
            var tab = new Tab<IToolView> { View = toolView };
            this.Tools.Add(tab);
            this.ToolPositions.Add(position);
            // TabAdded is raised after the list is updated, so handlers already see the new tab in
            // Tools.
            this.TabAdded?.Invoke(this, new EventArgs<ITab<ITabView>>(tab));
        }

        public void AddWorkspaceTab(TabState tabState, IWorkView workView)
        {
            var tab = new Tab<IWorkView> { View = workView, TabState = tabState };
            this.Work.Add(tab);
            this.TabAdded?.Invoke(this, new EventArgs<ITab<ITabView>>(tab));
        }

        /// <summary>
        /// The floating, second-screen and maximize options are ignored, and the view becomes an
        /// ordinary workspace tab.
        /// </summary>
        public void AddFloatingWorkspaceTab(TabState tabState, IWorkView workView, bool openOnSecondScreen, bool maximizeTab) => this.AddWorkspaceTab(tabState, workView);

        /// <summary>
        /// The view is recorded in SplitViews and then added like any workspace tab, so it also
        /// appears in Work.
        /// </summary>
        public void AddWorkspaceSplitTab(TabState tabState, IWorkView workView)
        {
            this.SplitViews.Add(workView);
            this.AddWorkspaceTab(tabState, workView);
        }

        /// <summary>
        /// This and the other members that throw NotSupportedException make any use of them fail
        /// the test at once.
        /// </summary>
        public void RemoveTab(string viewId) => throw new NotSupportedException();

        /// <summary>
        /// Removes every tab that shows this view, then raises TabClosed for the view even if no
        /// tab matched.
        /// </summary>
        public void RemoveWorkspaceTab(IWorkView workView)
        {
            this.Work.RemoveAll(t => t.View == workView);
            this.TabClosed?.Invoke(this, new TabClosedEventArgs(workView));
        }

        public void RemoveToolTab(IToolView toolView) => throw new NotSupportedException();

        /// <summary>
        /// Swaps the view inside the existing tab object, so the Work count stays the same; the
        /// cast assumes the tab was created by this class.
        /// </summary>
        public void ReplaceWorkView(ITab<IWorkView> tab, IWorkView workView) => ((Tab<IWorkView>)tab).View = workView;

        public string GetLayout() => throw new NotSupportedException();

        public void SetLayout(string layoutXml) => throw new NotSupportedException();
    }

    internal sealed class Tab<T> : ITab<T>
        where T : ITabView
    {
        public string Header { get; set; }

        public TabState TabState { get; set; }

        public T View { get; set; }
    }

    /// <summary>
    /// A work view of one object path; it reports a context when one is given.
    /// </summary>
    internal sealed class View : IWorkView, IToolView, IContextProvider
    {
        /// <summary>
        /// The id also serves as the header; context stays null for a view that has no object.
        /// </summary>
        public View(string id, IObjectNode context = null)
        {
            this.ViewId = id;
            this.Context = context;
        }

        public event EventHandler<EventArgs> ContextChanged;

        public string Header => this.ViewId;

        public string ViewId { get; }

        public IObjectNode Context { get; }

        public void Open()
        {
        }

        public void Close()
        {
        }
    }

    /// <summary>
    /// Gives every node a <see cref="View"/>, except the names listed, as the content view factories do.
    /// </summary>
    internal sealed class Provider : ViewProviderBase
    {
        /// <summary>
        /// Names of nodes for which no view is offered; this is an empty array when the constructor
        /// gets no arguments.
        /// </summary>
        private readonly string[] without;

        public Provider(params string[] without)
        {
            this.without = without;
        }

        /// <summary>
        /// Compares the node's Name, not its path, so every node with a listed name is excluded
        /// wherever it sits.
        /// </summary>
        public override bool Supports(IObjectNode objectNode) => !this.without.Contains(objectNode.Name);

        /// <summary>
        /// Keys the view by the node's full path, for example Root::Board for a child Board of the
        /// store root, and passes the node as the view's context.
        /// </summary>
        public override IWorkView GetView(IObjectNode objectNode) => new View(objectNode.GetPath(), objectNode);
    }

    /// <summary>
    /// A named object node with no further content; tests add it under an ObjectStore to get paths
    /// such as Root::Board.
    /// </summary>
    internal sealed class Node : ObjectNode<IObjectNode, IObjectNode>
    {
        public Node(string name)
        {
            this.SetName(name);
        }
    }

    internal sealed class Factory<T> : ITypeFactory<T>
    {
        private readonly Dictionary<string, T> items;

        public Factory(Dictionary<string, T> items)
        {
            this.items = items;
        }

        /// <summary>
        /// An unknown id throws KeyNotFoundException carrying the id, rather than returning a
        /// default.
        /// </summary>
        public T GetById(string id) => this.items.TryGetValue(id, out var item) ? item : throw new KeyNotFoundException(id);

        public void Release(T instance)
        {
        }
    }

    /// <summary>
    /// A generic factory that creates nothing: anything that asks it for a service fails with
    /// NotSupportedException.
    /// </summary>
    internal sealed class Generic : IGenericFactory
    {
        public TService Create<TService>() => throw new NotSupportedException();

        public TService GetById<TService>(string id) => throw new NotSupportedException();

        public void Release<TService>(TService instance)
        {
        }
    }

    internal static class Transactions
    {
        /// <summary>
        /// Sets up the program's transaction manager, which executes the transactions.
        /// </summary>
        public static void Start()
        {
            // Only the construction matters. The instance is dropped, and the tests then use the
            // static TransactionManager members.
            new TransactionManager(new TransactionBroker(new Generic(), null, new TransactionPropertyParser()), new NoPolling());
        }
    }
}
