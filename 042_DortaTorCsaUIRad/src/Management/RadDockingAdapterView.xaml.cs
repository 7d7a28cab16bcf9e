using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using DortaTor.Csa.App.Profiling.Interfaces;
using DortaTor.Csa.App.Profiling.Metrics;
using DortaTor.Csa.Evaluation.Usage;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.UI.Transactions;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using Telerik.Windows.Controls.TabControl;
using Point = System.Windows.Point;
using Screen = System.Windows.Forms.Screen;

namespace DortaTor.Csa.UI.Rad.Management
{
	/// <summary>
	///     Docking Adapter for Telerik's RadDocking class. The IDockingAdapter Add methods provide a way to dock Control views into the
	///     layout with DockTo(Telerik.Windows.Controls.Docking.DockPosition.Right) to optionally split the view.
	/// </summary>
	/// <remarks>
	///     There can only be two levels of Telerik.Windows.Controls.Docking.RadSplitContainers. The top Telerik.Windows.Controls.Docking.RadSplitContainer will
	///     contain two Telerik.Windows.Controls.Docking.RadPaneGroups which are Tab groups. The most Tab groups there can be is 4.
	/// </remarks>
	public partial class RadDockingAdapterView : UserControl, IDockingAdapter, ISessionWorkspaceManager
	{
		private readonly RadTabManager radTabManager = new RadTabManager();

		private readonly object lockObject = new object();

		private IScriptManager scriptManager;

		private StringKeyDictionary<ToolUsageMetric> toolUsageMetrics = new StringKeyDictionary<ToolUsageMetric>();

		public RadDockingAdapterView()
		{
			InitializeComponent();
			hostDock.ActivePaneChanged += HostDockActivePaneChanged;
			hostDock.Close += HostDockClose;
			hostDock.Focus();
		}

		public RadDockingAdapterView(IScriptManager scriptManager)
			: this()
		{
			scriptManager.AssertNotNull("scriptManager");
			this.scriptManager = scriptManager;
		}

		public event EventHandler<EventArgs> ActiveTabChanged;

		public event EventHandler<EventArgs<ITab<ITabView>>> TabAdded;

		public event EventHandler<TabClosedEventArgs> TabClosed;

		public ITab<ITabView> ActiveTab
		{
			get
			{
				ITab<ITabView> tab = null;
				RadPane pane = hostDock.ActivePane;

				tab = radTabManager.GetWorkspaceTab(pane);
				if (tab == null)
				{
					tab = radTabManager.GetToolTab(pane);
				}

				return tab;
			}

			set
			{
				lock (lockObject)
				{
					RadPane pane = null;

					var workspaceTab = value as RadTab<IWorkView>;
					pane = workspaceTab?.RadPane;

					if (pane == null)
					{
						var toolTab = value as RadTab<IToolView>;
						pane = toolTab?.RadPane;
					}

					if (pane != null)
					{
						hostDock.ActivePane = pane;
					}
				}
			}
		}

		public object DataContent => this;

		public IEnumerable<ITab<IToolView>> ToolTabs => radTabManager.ToolRadTabs;

		public IEnumerable<ITab<IWorkView>> WorkspaceTabs => radTabManager.WorkspaceRadTabs;

		public string ActiveWorkspaceElement
		{
			get
			{
				var objectView = hostDock.Panes
					.Where(p => p.IsSelected)
					.Select(pane => radTabManager.GetWorkspaceTab(pane))
					.Where(tab => tab != null && tab.View != null)
					.Select(tab => tab.View)
					.OfType<IObjectNodeView>()
					.FirstOrDefault(v => v.ObjectNode != null);

				return objectView?.ObjectNode.GetPath();
			}

			set
			{
				foreach (RadPane pane in hostDock.Panes)
				{
					var tab = radTabManager.GetWorkspaceTab(pane);
					var objectView = tab?.View as IObjectNodeView;
					if (objectView != null
					    && objectView.ObjectNode != null
					    && objectView.ObjectNode.GetPath() == value)
					{
						pane.IsSelected = true;
						break;
					}
				}
			}
		}

		public IEnumerable<string> WorkspaceElements
		{
			get => WorkspaceTabs
				.Select(t => t.View)
				.OfType<IObjectNodeView>()
				.Where(v => v.ObjectNode != null)
				.Select(v => v.ObjectNode.GetPath())
				.AsEnumerable();

			set
			{
				string[] paths = value?.ToArray();
				if (paths == null || !paths.Any())
				{
					return;
				}

				var tran = TransactionManager.TransactionBroker.Create<NavigateToPathTransaction>();
				foreach (string path in paths)
				{
					tran.Path = path;
					tran.Command.Execute(null);
				}
			}
		}

		public void AddToolTab(IToolView toolView, TabDockPosition position)
		{
			lock (lockObject)
			{
				var toolTab = radTabManager.ToolRadTabs.FirstOrDefault(x => x.View == toolView);
				if (toolTab == null)
				{
					var tabConfiguration = new TabConfiguration(false, true, true, false);
					var tabState = new TabState(TabDockPosition.Document, tabConfiguration);

					var radTab = new RadTab<IToolView>
					{
						View = toolView,
						TabState = tabState
					};

					radTabManager.AddToolRadTab(radTab);

					var availablePanes = new List<RadPane>();
					if (hostDock.DocumentHost is RadSplitContainer radSplitContainer)
					{
						availablePanes.AddRange(radSplitContainer.Items.OfType<RadPaneGroup>().SelectMany(g => g.Items.OfType<RadPane>()));
					}

					availablePanes.AddRange(hostDock.SplitContainers.SelectMany(c => c.Items.OfType<RadPaneGroup>()).SelectMany(g => g.Items.OfType<RadPane>()));

					// A pane whose serialization tag equals the ViewId is one restored by
					// SetLayout; it is reused so the tool reappears where the saved layout put it.
					var radPane = availablePanes.FirstOrDefault(p => p.GetSerializationTag() == toolView.ViewId);
					var radPaneGroup = radPane?.ParentOfType<RadPaneGroup>();

					if (radPane != null)
					{
						radPane = ConfigureRadPane(radPane, tabState, toolView);
					}
					else
					{
						radPane = ConfigureRadPane(tabState, toolView, false);
						// The tag is what lets the layout serializer, this lookup and
						// RemoveTab(viewId) find the pane again.
						radPane.SetSerializationTag(toolView.ViewId);

						// Determines where the view is docked based on the DocPosition
						switch (position)
						{
							case TabDockPosition.Top:
								radPaneGroup = TopTabGroup;
								break;
							case TabDockPosition.Middle:
								radPaneGroup = toolTabGroup;
								break;
							case TabDockPosition.Bottom:
								radPaneGroup = BottomTabGroup;
								break;
							case TabDockPosition.Document:
								radPaneGroup = workTabGroup;
								break;
							case TabDockPosition.Left:
								radPaneGroup = LeftTabGroup;
								break;
							default:
								radPaneGroup = toolTabGroup;
								break;
						}

						radPaneGroup.IsContentPreserved = true;
					}

					radTab.RadPane = radPane;

					AddTab(radTab, radPane, radPaneGroup);
				}
				else
				{
					// True when the active tab is not this tool, including when any link of the
					// chain is null; only then is the already-open tool selected through the
					// transaction.
					bool isViewOpen = !(ActiveTab?.View?.ViewId?.EqualsOrdinal(toolView.ViewId, true) ?? false); // have to do the ?.'s, because sometimes it's null
					if (isViewOpen)
					{
						var tran = TransactionManager.TransactionBroker.Create<SelectTabTransaction>();
						tran.Command.Execute(toolView.ViewId);
					}
				}

				// One metric per ViewId for as long as the tool is open; it is logged and dropped
				// in RemoveToolTab, or flushed when the Root:: view closes.
				if (!toolUsageMetrics.TryGetValue(toolView.ViewId, out _))
				{
					toolUsageMetrics.Add(toolView.ViewId, new ToolUsageMetric(toolView.ViewId));
				}
			}
		}

		/// <summary>
		///     Moves the start tab to the front in the work tab group. This method is here instead of AddWorkspaceTab because of
		///     legacy code.
		/// </summary>
		public void MoveStartTabToFront()
		{
			// Header.ToString() returns the header text, so this finds the pane titled "Start",
			// ignoring case.
			RadPane startTab = workTabGroup.EnumeratePanes().FirstOrDefault(p => p.Header.ToString().EqualsOrdinal("Start", true));
			if (startTab != null)
			{
				int startPosition = workTabGroup.Items.IndexOf(startTab);
				if (startPosition != 0)
				{
					workTabGroup.Items.RemoveAt(startPosition);
					workTabGroup.Items.Insert(0, startTab);
				}

				// The reorder handler puts Start back at index 0 whenever the user drags tabs; it
				// is detached in CloseView when the Root:: view closes.
				workTabGroup.ItemReordered += WorkTabGroupItemsReordered;
				// Start may not float, so it cannot leave the work group.
				startTab.CanFloat = false;
				workTabGroup.SelectedItem = startTab;
			}
		}

		/// <summary>
		///     Adds a Workspace tab to the Main region's TabGroup.
		/// </summary>
		public void AddWorkspaceTab(TabState tabState, IWorkView workView)
		{
			AddWorkspaceTab(tabState, workView, TabDockPosition.Document);
		}

		/// <summary>
		///     Adds a Workspace tab to the TabGroup in a specific Dock Position.
		/// </summary>
		public void AddWorkspaceTab(TabState tabState, IWorkView workView, TabDockPosition position)
		{
			lock (lockObject)
			{
				var radTab = new RadTab<IWorkView>();
				var radPane = ConfigureRadPane(tabState, workView, true);

				var radPaneGroup = radPane?.ParentOfType<RadPaneGroup>();
				radTab.RadPane = radPane;
				radTab.View = workView;
				radTab.TabState = tabState;

				radTabManager.AddWorkspaceRadTab(radTab);

				// Determines where the view is docked based on the DocPosition
				radPaneGroup = position == TabDockPosition.Top ? TopTabGroup :
				               position == TabDockPosition.Middle ? toolTabGroup :
				               position == TabDockPosition.Bottom ? BottomTabGroup :
				               position == TabDockPosition.Left ? LeftTabGroup :
				               position == TabDockPosition.Document ? workTabGroup :
				               workTabGroup;

				AddTab(radTab, radPane, radPaneGroup);
			}
		}

		/// <summary>
		/// Adds a Floating Workspace tab to the TabGroup in a specific Dock Position.
		/// </summary>
		public void AddFloatingWorkspaceTab(TabState tabState, IWorkView workView, bool openOnSecondScreen, bool maximizeTab)
		{
			lock (lockObject)
			{
				var radTab = new RadTab<IWorkView>();
				var radPane = ConfigureRadPane(tabState, workView, true);

				radTab.RadPane = radPane;
				radTab.View = workView;
				radTab.TabState = tabState;

				radTabManager.AddWorkspaceRadTab(radTab);

				// When any pane already floats, the new tab joins that floating group instead of
				// opening another window.
				var floatingTabGroup = GetFloatingTabGroup();
				if (floatingTabGroup != null)
				{
					AddTab(radTab, radPane, floatingTabGroup);
					return;
				}

				// The pane is docked first and only then made floating, so a ToolWindow exists for
				// CenterToolViewOnScreen to size and place.
				AddTab(radTab, radPane, workTabGroup);
				radPane.MakeFloatingDockable();
				CenterToolViewOnScreen(radPane, openOnSecondScreen, maximizeTab);
			}
		}

		/// <summary>
		/// Adds a Workspace tab to the Main region's TabGroup if the <param name="workView"/> is not found. <br />
		/// This adds a second Workspace tab next to the others to begin a split tab group.
		/// </summary>
		public void AddWorkspaceSplitTab(TabState tabState, IWorkView workView)
		{
			lock (lockObject)
			{
				// The split group is the first pane group other than workTabGroup in the same
				// split container; with none, the view falls back to an ordinary workspace tab.
				var radSplitContainer = DockingLogicalTreeHelper.GetParentSplitContainer(workTabGroup);
				RadPaneGroup splitGroup = null;
				foreach (var paneGroup in radSplitContainer.ChildrenOfType<RadPaneGroup>())
				{
					if (paneGroup != workTabGroup)
					{
						splitGroup = paneGroup;
						break;
					}
				}

				if (splitGroup != null)
				{
					// assume this call is for creating a side by side tab and not replacing the existing workview tab with a different workview
					// don't add the same workView tab another time
					if (!WorkspaceTabs.Any(t => t.View == workView))
					{
						var radTab = new RadTab<IWorkView>();
						var radPane = ConfigureRadPane(tabState, workView, true);
						radTab.RadPane = radPane;
						radTab.View = workView;
						radTab.TabState = tabState;

						radTabManager.AddWorkspaceRadTab(radTab);

						AddTab(radTab, radPane, splitGroup);
					}
				}
				else
				{
					var tabConfig = new TabConfiguration(false, true, true, false);
					var tabState2 = new TabState(TabDockPosition.Middle, tabConfig);

					AddWorkspaceTab(tabState2, workView);
				}
			}
		}

		/// <summary>
		/// Removes the tab whose view's ViewId is <seealso cref="viewId"/>, treating the view differently
		/// depending on whether it's a workview, toolview, or a pane found by its serialization tag
		/// </summary>
		/// <param name="viewId"></param>
		public void RemoveTab(string viewId)
		{
			var tab = WorkspaceTabs.FirstOrDefault(t => t.View != null && t.View.ViewId.Equals(viewId, StringComparison.OrdinalIgnoreCase));
			if (tab != null)
			{
				RemoveWorkspaceTab(tab.View);
				return;
			}

			var toolTab = ToolTabs.FirstOrDefault(t => t.View != null && t.View.ViewId.Equals(viewId, StringComparison.OrdinalIgnoreCase));
			if (toolTab != null)
			{
				RemoveToolTab(toolTab.View);
				return;
			}

			var pane = hostDock.Panes.FirstOrDefault(p => p.GetSerializationTag() == viewId);
			if (pane != null)
			{
				RemoveTabs(pane);
			}
		}

		/// <summary>
		///     Removes an Workspace view from the Workspace tab group based on the view equality and closes the view.
		/// </summary>
		public void RemoveWorkspaceTab(IWorkView workView)
		{
			lock (lockObject)
			{
				var workspaceTab = WorkspaceTabs.FirstOrDefault(t => t.View == workView);
				if (workspaceTab != null)
				{
					var radTab = workspaceTab as RadTab<IWorkView>;
					RemoveTabs(radTab.RadPane);
				}
			}
		}

		/// <summary>
		///     Removes a tool view from the tool tab group based on the view equality and closes the view.
		/// </summary>
		public void RemoveToolTab(IToolView toolView)
		{
			lock (lockObject)
			{
				var toolTab = ToolTabs.FirstOrDefault(t => t.View == toolView) as RadTab<IToolView>;
				if (toolTab != null)
				{
					RemoveTabs(toolTab.RadPane);
				}

				if (toolUsageMetrics.TryGetValue(toolView.ViewId, out ToolUsageMetric metric))
				{
					UsageLogger.LogUsage(metric);
					toolUsageMetrics.Remove(toolView.ViewId);
				}
			}
		}

		/// <summary>
		///     Replaces a Workspace tab's view.
		/// </summary>
		public void ReplaceWorkView(ITab<IWorkView> tab, IWorkView workView)
		{
			if (radTabManager.WorkspaceRadTabs.Contains(tab))
			{
				var radTab = tab as RadTab<IWorkView>;
				CloseView(radTab.View);
				SetRadPaneContent(radTab.RadPane, workView);
				radTab.View = workView;
			}
		}

		public string GetLayout()
		{
			var memoryStream = new MemoryStream();
			hostDock.SaveLayout(memoryStream);
			// SaveLayout leaves the stream at its end; it must be rewound before XElement can read
			// it.
			memoryStream.Position = 0;

			// remove the hidden panes from the xml as these are the reason why a layout will crash and burn.
			// Description below comes from the control vendor's support, who assisted with this matter:
			// So the Rad Docking layout Serializer does not at this time support persisting hidden panes, therefore those types of messages can be seen in the output window.
			// When you call execute the LoadLayout method you're actually running the piece of code that clears the hidden panes causing your app to crash.
			// The changes you've made (just removing the hidden panes from the XML ) is the supported workaround as the RadDocking will just ignore those messages.
			// To my knowledge there isn't a way to remove those messages from being displayed.
			XElement layoutXml = XElement.Load(memoryStream);

			// Remove hidden panes
			layoutXml.Descendants()
				.Where(x => x.Attribute("IsHidden") != null && x.Attribute("IsHidden").Value.EqualsOrdinal(bool.TrueString))
				.ToList()
				.ForEach(x => x.Remove());

			return layoutXml.ToString();
		}

		public void SetLayout(string layoutXml)
		{
			try
			{
				// The layout string is read back as UTF-8 bytes, matching the XML text GetLayout
				// returned.
				var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(layoutXml));
				hostDock.LoadLayout(memoryStream);

				// Restore documentHost
				var radSplitContainer = hostDock.DocumentHost as RadSplitContainer;
				// After LoadLayout the document host may have been replaced; the fields are
				// repointed so later adds go into the live containers.
				if (radSplitContainer == null)
				{
					hostDock.DocumentHost = workContainer;
					radSplitContainer = workContainer;
				}
				else
				{
					workContainer = radSplitContainer;
				}

				var radPaneGroup = radSplitContainer.Items.OfType<RadPaneGroup>().FirstOrDefault();
				if (radPaneGroup == null)
				{
					radSplitContainer.Items.Add(workTabGroup);
				}
				else
				{
					workTabGroup = radPaneGroup;
				}

				// Every document pane restored by LoadLayout is removed from the work group, so
				// only tool panes come back from the saved layout.
				foreach (var item in workTabGroup.Items.OfType<RadDocumentPane>().ToArray())
				{
					workTabGroup.Items.Remove(item);
				}

				// Restore Root::Top DockPosition.Top TabGroup
				TopTabGroup = ToolGroup(DockState.DockedTop);

				// Restore Root::Middle DockPosition.Middle TabGroup
				toolTabGroup = ToolGroup(DockState.DockedRight);

				// Restore Root::Bottom DockPosition.Bottom TabGroup
				BottomTabGroup = ToolGroup(DockState.DockedBottom);

				// Restore Root::Left DockPosition.Left TabGroup
				LeftTabGroup = ToolGroup(DockState.DockedLeft);
			}
			catch
			{
				// on exceptions, keep the current layout
			}
		}

		private static RadPane CreateRadPane(bool isDocument)
		{
			RadPane radPane;
			if (isDocument)
			{
				radPane = new RadDocumentPane();
			}
			else
			{
				radPane = new RadPane();
			}

			return radPane;
		}

		private void CloseView(ITabView view)
		{
			// reset the handler since the view is no longer an available option
			if (view is IDynamicTabView dynamicTabView)
			{
				dynamicTabView.HeaderChanged -= TabViewOnHeaderChanged;
			}

			// Closing the Root:: view is taken as shutdown: every open tool's metric is logged
			// once here and the list emptied.
			if (view.ViewId.EqualsOrdinal("Root::", true))
			{
				// since we're closing the dock, this is likely due to shutting down the application.
				// we want to log these on shutdown in case it wasn't logged via "Workspace close" or "Workspace save"
				toolUsageMetrics.Values.ForEach(UsageLogger.LogUsage);

				// clearing this prevents lingering metrics from saved workspaces.
				toolUsageMetrics.Clear();
				workTabGroup.ItemReordered -= WorkTabGroupItemsReordered;
			}

			view.Close();
		}

		private RadPane ConfigureRadPane(TabState tabState, ITabView view, bool isDocument)
		{
			return ConfigureRadPane(CreateRadPane(isDocument), tabState, view);
		}

		private RadPane ConfigureRadPane(RadPane radPane, TabState tabState, ITabView view)
		{
			radPane.CanUserClose = tabState.TabConfiguration.CanUserClose;
			radPane.CanUserPin = tabState.TabConfiguration.CanUserPin;
			radPane.CanFloat = tabState.TabConfiguration.CanUserFloat;

			SetRadPaneContent(radPane, view);
			radPane.ContextMenuTemplate = null;

			return radPane;
		}

		private void SetRadPaneContent(RadPane radPane, ITabView view)
		{
			view.Open();
			if (view is IUIElementProvider uiProvider)
			{
				radPane.Content = uiProvider.UIElement;
			}
			else
			{
				radPane.Content = view;
			}

			// Create new PaneHeader 
			radPane.TitleTemplate = (view.Header.EqualsOrdinal("Events") ? TryFindResource("EventsToolTemplate") : TryFindResource("TabTitleTemplate")) as DataTemplate;
			radPane.HeaderTemplate = TryFindResource("TabHeaderTemplate") as DataTemplate;

			var tabViewModel = (view as IDataContextAwareView)?.DataContext as ITabViewViewModel;
			// Title and Header share one header object; its ToString() gives the text, which the
			// Start-tab lookup relies on.
			radPane.Title = radPane.Header = tabViewModel != null ? new TabViewRadPaneHeader(tabViewModel, view.Header) : new RadPaneHeader(view.Header) { ParentDataContext = (view as FrameworkElement)?.DataContext };

			if (view is IDynamicTabView dynamicTabView)
			{
				// CloseView removes this subscription, so a closed view no longer updates any
				// header.
				dynamicTabView.HeaderChanged += TabViewOnHeaderChanged;
			}
		}

		private void TabViewOnHeaderChanged(object sender, EventArgs<string> eventArgs)
		{
			if (!(sender is ITabView view))
			{
				return;
			}

			// find the associated tab and update the header
			WorkspaceTabs.Where(x => view.Equals(x.View)).ForEach(x => UpdateHeader(x, view.Header));
			ToolTabs.Where(x => view.Equals(x.View)).ForEach(x => UpdateHeader(x, view.Header));
		}

		// this has to be a method that can accommodate both, because it may be and IWorkView or an IToolView
		private void UpdateHeader<T> (ITab<T> x, string header) where T : ITabView
		{
			var tab = x as RadTab<T>;
			if (tab?.RadPane?.Header is RadPaneHeader paneHeader)
			{
				paneHeader.Text = header;
			}
			else
			{
				// Panes without a RadPaneHeader fall back to setting the tab's own Header.
				x.Header = header;
			}
		}

		private void AddTab(ITab<ITabView> radTab, RadPane radPane, RadPaneGroup paneGroup)
		{
			var position = RadHelperMethods.ConvertToRadDockPosition(radTab.TabState.TabDockPosition);

			// The handler is detached while the pane is added and possibly activated, so that no
			// SelectTabTransaction runs mid-add; the two events below are then raised once, after
			// the pane is in place.
			hostDock.ActivePaneChanged -= HostDockActivePaneChanged;

			paneGroup.IsContentPreserved = true;
			if (!paneGroup.Items.Contains(radPane))
			{
				radPane.Title = radPane.Header;
				paneGroup.AddItem(radPane, position);
			}

			// Only an empty docking gets its active pane set here; otherwise the current selection
			// is left as it is.
			if (hostDock.ActivePane == null)
			{
				hostDock.ActivePane = radPane;
			}

			hostDock.ActivePaneChanged += HostDockActivePaneChanged;

			OnTabAdded(new EventArgs<ITab<ITabView>>(radTab));
			OnActiveTabChanged(new EventArgs());
		}

		private void RemoveTabs(params RadPane[] panes)
		{
			foreach (var pane in panes)
			{
				pane.RemoveFromParent();
				pane.Content = null;
				// Workspace tabs are looked up first, then tool tabs; a pane in neither is just
				// detached, without closing a view.
				var radView = radTabManager.GetTab(pane) ?? radTabManager.GetToolTab(pane);
				if (radView != null)
				{
					CloseView(radView.View);
				}
			}

			// The manager's records are removed only after every pane has been detached and its
			// view closed.
			radTabManager.RemoveTabs(panes);

			// The active-tab event is raised here only when nothing is left active; otherwise the
			// docking's own change event reports it.
			if (hostDock.ActivePane == null)
			{
				OnActiveTabChanged(new EventArgs());
			}
		}

		private void HostDockActivePaneChanged(object sender, ActivePangeChangedEventArgs e)
		{
			OnActiveTabChanged(new EventArgs());

			if (ActiveTab != null && ActiveTab.View != null)
			{
				var tran = TransactionManager.TransactionBroker.Create<SelectTabTransaction>();
				tran.Command.Execute(ActiveTab.View.ViewId);

				StyleToolPaneHeader();
			}
		}

		private void HostDockClose(object sender, StateChangeEventArgs e)
		{
			var panes = e.Panes.ToArray();
			var tran = TransactionManager.TransactionBroker.Create<CloseTabTransaction>();

			foreach (var pane in panes)
			{
				// Each closed pane sends its ViewId through one shared CloseTabTransaction;
				// TabClosed is raised only for tool views.
				var tab = radTabManager.GetTab(pane) ?? radTabManager.GetToolTab(pane);
				if (tab != null)
				{
					tran.Command.Execute(tab.View.ViewId);
				}

				if (tab?.View is IToolView)
				{
					new TabClosedEventArgs(tab.View).Raise(this, ref TabClosed);
				}
			}
		}

		private void HostDockPreviewClose(object sender, StateChangeEventArgs e)
		{
			foreach (var pane in e.Panes.ToArray())
			{
				var tab = radTabManager.GetTab(pane) ?? radTabManager.GetToolTab(pane);
				if (tab?.View != null && tab.View.ViewId.Contains("Root::Scripts", true))
				{
					// ViewIds containing "Root::Scripts" are expected to begin with it; the first
					// 14 characters (the 13-character prefix plus one separator) are dropped to
					// leave the script name the script manager knows.
					var testName = tab.View.ViewId.Remove(0, 14);
					if (!scriptManager.TryCloseScriptTab(testName))
					{
						// Marking the event handled cancels the close for every pane in this
						// event, so one script tab that refuses to close keeps the others open
						// too.
						e.Handled = true;
					}
				}
			}
		}

		private void OnActiveTabChanged(EventArgs e)
		{
			e.Raise(this, ref ActiveTabChanged);
		}

		private void OnTabAdded(EventArgs<ITab<ITabView>> e)
		{
			e.Raise(this, ref TabAdded);
		}

		private class TabViewRadPaneHeader : RadPaneHeader
		{
			private readonly ITabViewViewModel parent;

			public TabViewRadPaneHeader(ITabViewViewModel parent, string text)
				: base(parent, text)
			{
				this.parent = parent;
				Text = text;

				this.parent.PropertyChanged += (sender, args) =>
				{
					// Only HasAlert and Icon changes are forwarded, since those are the only
					// properties this header reads from the view model.
					if (args.PropertyName == nameof(HasAlert) || args.PropertyName == nameof(Icon))
					{
						OnPropertyChanged(args.PropertyName);
					}
				};
			}

			public override bool HasAlert => parent.HasAlert;

			public override BitmapImage Icon => parent.Icon;
		}

		private class RadPaneHeader : ViewModelBase
		{
			private string text;

			public RadPaneHeader(string text)
				: this(new { Parent = (object)null, HasAlert = false }, text)
			{
			}

			public RadPaneHeader(object parent, string text)
			{
				ParentDataContext = parent;
				Text = text;
			}

			public string Text
			{
				get => text;

				set
				{
					// Change notification fires only when the text actually differs.
					if (value != text)
					{
						text = value;
						OnPropertyChanged(nameof(Text));
					}
				}
			}

			public virtual bool HasAlert => false;

			public virtual BitmapImage Icon => null;

			public object ParentDataContext { get; set; }

			public override string ToString()
			{
				return Text;
			}
		}

		private RadPaneGroup ToolGroup(DockState position)
		{
			// A side's split container is found by its current dock state; if none exists one is
			// created, 210 wide for left or right, 210 high for top or bottom.
			var group = hostDock.SplitContainers.FirstOrDefault(c => (DockState)c.GetValue(RadDocking.DockStateProperty) == position);
			if (group == null)
			{
				group = new RadSplitContainer
				{
					InitialPosition = position
				};

				if (position == DockState.DockedLeft || position == DockState.DockedRight)
				{
					group.Width = 210;
				}
				else
				{
					group.Height = 210;
				}

				hostDock.Items.Add(group);
			}

			var pane = group.Items.OfType<RadPaneGroup>().FirstOrDefault();

			// A container without a pane group gets one, so callers always receive a group to add
			// panes to.
			if (pane == null)
			{
				pane = new RadPaneGroup
				{
					IsContentPreserved = true
				};

				group.Items.Add(pane);
			}

			return pane;
		}

		private List<RadPane> GetAvailablePanes()
		{

			return hostDock?.ChildrenOfType<RadPane>().ToList();
		}

		private RadPaneGroup GetFloatingTabGroup()
		{
			// The first floating pane's group is returned, or null when nothing floats.
			return hostDock?.Panes?.FirstOrDefault(pane => pane.IsFloating)?.PaneGroup;
		}

		/// <summary>
		/// Event handler to fix reordering of Start tab, which is "fixed" and should always be first.
		/// </summary>
		private void WorkTabGroupItemsReordered(object sender, ItemReorderedEventArgs e)
		{
			var startTab = workTabGroup.EnumeratePanes().FirstOrDefault(p => p.Header.ToString().EqualsOrdinal("Start", true));
			if (startTab != null)
			{
				int startPosition = workTabGroup.Items.IndexOf(startTab);
				if (startPosition != 0)
				{
					workTabGroup.Items.RemoveAt(startPosition);
					workTabGroup.Items.Insert(0, startTab);
				}
			}
		}

		private void CenterToolViewOnScreen(RadPane radPane, bool openOnSecondScreen, bool maximizeTab)
		{
			ToolWindow toolWindow = DockingLogicalTreeHelper.GetParentToolWindow(radPane);
			Screen[] allScreens = Screen.AllScreens;
			// The primary screen is the default; index 1 is used only when asked for and at least
			// two screens exist.
			Screen detectedScreen = allScreens[0];

			if (openOnSecondScreen)
			{
				detectedScreen = allScreens.Length >= 2 ? allScreens[1] : detectedScreen;
			}

			int screenWidth = detectedScreen.WorkingArea.Width;
			int screenHeight = detectedScreen.WorkingArea.Height;

			// Within the working area, 1920x1080 at origin 0,0 gives a 1267.2x712.8 window placed
			// at 326.4,183.6; maximized it fills 1920x1080 at 0,0.
			double tabWidth = maximizeTab ? detectedScreen.WorkingArea.Width : detectedScreen.WorkingArea.Width * .66;
			double tabHeight = maximizeTab ? detectedScreen.WorkingArea.Height : detectedScreen.WorkingArea.Height * .66;
			double paletteX = screenWidth - tabWidth;
			double paletteY = screenHeight - tabHeight;
			double toolX = detectedScreen.WorkingArea.X + (paletteX / 2);
			double toolY = detectedScreen.WorkingArea.Y + (paletteY / 2);

			// Placement applies only when the pane already sits in a tool window and has element
			// content.
			if (toolWindow != null && radPane.Content is FrameworkElement)
			{
				toolWindow.Left = toolX;
				toolWindow.Top = toolY;
				toolWindow.Width = tabWidth;
				toolWindow.Height = tabHeight;
			}
		}

		/// <summary>
		///     Bolds the active tool view tab.
		/// </summary>
		private void StyleToolPaneHeader()
		{
			var activeTab = ActiveTab as RadTab<IToolView>;
			activeTab?.ApplyActiveStyle();
		}

		private void HostDockPaneStateChange(object sender, RadRoutedEventArgs e)
		{
			var source = e.OriginalSource as RadPane;
			// A floating pane gets the active style on its window; a docked pane whose state
			// changed is marked inactive.
			if (source != null && source.IsFloating)
			{
				RadDockingExtensions.ApplyActiveStyle(DockingLogicalTreeHelper.GetParentToolWindow(source));
			}
			else if (source != null)
			{
				source.IsActive = false;
			}
		}
	}
}
