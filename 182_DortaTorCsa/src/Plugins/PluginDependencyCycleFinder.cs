/*
 * Walks a plugin's dependency graph depth first from a root and reports whether any path leads
 * back to a plugin still on the current path, recording each such path as a text line.
 * HasDependencyCycles resets all three fields before each walk, so one instance can be reused, but
 * its results describe only the latest root.
 */
namespace DortaTor.Csa.Plugins
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    internal class PluginDependencyCycleFinder
    {
        /// <summary>
        /// Plugins on the path from the root to the current node; meeting one of them again marks a
        /// cycle.
        /// </summary>
        private Stack<IPlugin> predecessors = new Stack<IPlugin>();

        private StringBuilder stackHistory = new StringBuilder();

        /// <summary>
        /// Keyed by PluginId; a plugin reached again by another path is not explored twice.
        /// </summary>
        private StringKeyDictionary<IPlugin> visitedSet = new StringKeyDictionary<IPlugin>();

        public string StackHistory
        {
            get
            {
                return this.stackHistory.ToString();
            }
        }

        public IEnumerable<IPlugin> VisitedPlugins
        {
            get
            {
                return this.visitedSet.Values;
            }
        }

        internal bool HasDependencyCycles(IPlugin root)
        {
            this.visitedSet.Clear();
            this.predecessors.Clear();
            this.stackHistory.Clear();
            return this.CheckForCycles(root);
        }

        private void AddStackToHistory()
        {
            IEnumerable<string> stackIds = this.predecessors.Select(p => p.PluginId);
            this.stackHistory.AppendLine(string.Format("Cycle found: Stack = ({0})", string.Join(", ", stackIds)));
        }

        private bool CheckForCycles(IPlugin plugin)
        {
            bool rc = false;
            // Example: A needs B, B needs C, C needs B; when B comes back the stack holds A, B, C,
            // B is pushed again and, as Stack enumerates newest first, the line reads (B, C, B,
            // A).
            if (this.predecessors.Contains(plugin))
            {
                rc = true;
                this.predecessors.Push(plugin);
                this.AddStackToHistory();
                this.predecessors.Pop();
            }
            else if (!this.visitedSet.ContainsKey(plugin.PluginId))
            {
                this.visitedSet.Add(plugin.PluginId, plugin);
                if (plugin.Dependencies.Any())
                {
                    this.predecessors.Push(plugin);
                    foreach (IPlugin dependency in plugin.Dependencies)
                    {
                        if (this.CheckForCycles(dependency))
                        {
                            rc = true;
                            // Stops at the first cycle, leaving later dependencies unvisited, so
                            // VisitedPlugins can then be partial.
                            break;
                        }
                    }

                    this.predecessors.Pop();
                }
            }

            return rc;
        }
    }
}
