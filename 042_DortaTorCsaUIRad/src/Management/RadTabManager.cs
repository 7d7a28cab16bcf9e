/*
 * Keeps two lists of tabs, work tabs and tool tabs, each pairing a RadPane with its view. Callers
 * can look a tab up or remove it by its pane. Lookups compare panes with Equals and return the
 * first match or null, and work tabs are always searched before tool tabs. Removal disposes a
 * matched tab's TabState before dropping it from its list.
 */
namespace DortaTor.Csa.UI.Rad.Management
{
    using System.Collections.Generic;
    using System.Linq;
    using DortaTor.Csa.UI.Management;
    using Telerik.Windows.Controls;

    /// <summary>
    /// Tab session manager
    /// </summary>
    internal class RadTabManager
    {
        /// <summary>
        /// List of tool tabs
        /// </summary>
        private readonly List<RadTab<IToolView>> toolRadTabs;
        /// <summary>
        /// Work tabs, kept apart from toolRadTabs and checked before them in GetTab and RemoveTabs.
        /// </summary>
        private readonly List<RadTab<IWorkView>> workspaceRadTabs;

        /// <summary>
        /// Initializes a new instance of the <see cref="RadTabManager"/> class.
        /// </summary>
        internal RadTabManager()
        {
            this.workspaceRadTabs = new List<RadTab<IWorkView>>();
            this.toolRadTabs = new List<RadTab<IToolView>>();
        }

        /// <summary>
        /// Returns the live list rather than a copy, so adding or removing while a caller
        /// enumerates it throws InvalidOperationException.
        /// </summary>
        internal IEnumerable<ITab<IToolView>> ToolRadTabs
        {
            get
            {
                return this.toolRadTabs;
            }
        }

        internal IEnumerable<ITab<IWorkView>> WorkspaceRadTabs
        {
            get
            {
                return this.workspaceRadTabs;
            }
        }

        /// <summary>
        /// There is no duplicate check: adding the same tab twice stores two entries, and each
        /// RemoveTabs pass removes only one of them.
        /// </summary>
        internal void AddToolRadTab(RadTab<IToolView> toolView)
        {
            this.toolRadTabs.Add(toolView);
        }

        internal void AddWorkspaceRadTab(RadTab<IWorkView> workView)
        {
            this.workspaceRadTabs.Add(workView);
        }

        internal ITab<IToolView> GetToolTab(RadPane radPane)
        {
            foreach (var tab in this.toolRadTabs)
            {
                // Each stored tab's RadPane must be non-null, or Equals throws here.
                if (tab.RadPane.Equals(radPane))
                {
                    return tab;
                }
            }

            return null;
        }

        internal ITab<IWorkView> GetWorkspaceTab(RadPane radPane)
        {
            foreach (var tab in this.workspaceRadTabs)
            {
                if (tab.RadPane.Equals(radPane))
                {
                    return tab;
                }
            }

            return null;
        }

        internal ITab<ITabView> GetTab(RadPane radPane)
        {
            // If a pane is registered in both lists, the work tab wins.
            ITab<ITabView> tab = this.GetWorkspaceTab(radPane);
            return tab ?? this.GetToolTab(radPane);
        }

        internal void RemoveTabs(IEnumerable<RadPane> radPanes)
        {
            foreach (var element in radPanes)
            {
                var workspaceRadTab = this.workspaceRadTabs.FirstOrDefault(tab => tab.RadPane.Equals(element));
                if (workspaceRadTab is not null)
                {
                    // The tab's TabState must be non-null; it is disposed before the tab leaves
                    // the list.
                    workspaceRadTab.TabState.Dispose();
                    this.workspaceRadTabs.Remove(workspaceRadTab);
                    // Skips the tool list, so a pane matched among the work tabs never removes a
                    // tool tab in the same pass.
                    continue;
                }

                // An empty radPanes argument, or a pane found in neither list, leaves both lists
                // untouched.
                var toolRadTab = this.toolRadTabs.FirstOrDefault(tab => tab.RadPane.Equals(element));
                if (toolRadTab is not null)
                {
                    toolRadTab.TabState.Dispose();
                    this.toolRadTabs.Remove(toolRadTab);
                }
            }
        }
    }
}
