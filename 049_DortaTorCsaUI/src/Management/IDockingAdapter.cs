namespace DortaTor.Csa.UI.Management
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Docks tool views and work views into the main window.
    /// </summary>
    public interface IDockingAdapter
    {
        /// <summary>
        /// Raised when the active tab changes.
        /// </summary>
        event EventHandler<EventArgs> ActiveTabChanged;

        /// <summary>
        /// Raised when a tab is added.
        /// </summary>
        event EventHandler<EventArgs<ITab<ITabView>>> TabAdded;

        /// <summary>
        /// Raised when a tab is closed.
        /// </summary>
        event EventHandler<TabClosedEventArgs> TabClosed;

        /// <summary>
        /// Gets or sets the active tab.
        /// </summary>
        ITab<ITabView> ActiveTab { get; set; }

        /// <summary>
        /// Gets the element that hosts the docking area.
        /// </summary>
        object DataContent { get; }

        /// <summary>
        /// Gets the open tool tabs.
        /// </summary>
        IEnumerable<ITab<IToolView>> ToolTabs { get; }

        /// <summary>
        /// Gets the open work area tabs.
        /// </summary>
        IEnumerable<ITab<IWorkView>> WorkspaceTabs { get; }

        /// <summary>
        /// Shows the tool view in a tab; by default in the tool tab group.
        /// </summary>
        void AddToolTab(IToolView toolView, TabDockPosition position = TabDockPosition.Middle);

        void AddWorkspaceTab(TabState tabState, IWorkView workView);

        void AddFloatingWorkspaceTab(TabState tabState, IWorkView workView, bool openOnSecondScreen, bool maximizeTab);

        void AddWorkspaceSplitTab(TabState tabState, IWorkView workView);

        void RemoveTab(string viewId);

        void RemoveWorkspaceTab(IWorkView workView);

        void RemoveToolTab(IToolView toolView);

        void ReplaceWorkView(ITab<IWorkView> tab, IWorkView workView);

        /// <summary>
        /// Gets the layout of the docking area as XML.
        /// </summary>
        string GetLayout();

        /// <summary>
        /// Restores a layout returned by <see cref="GetLayout"/>.
        /// </summary>
        void SetLayout(string layoutXml);
    }
}
