namespace DortaTor.Csa.UI.Controls
{
    using System;
    using System.Linq;
    using System.Windows.Controls;

    /// <summary>
    /// Tree entry that groups the entries of nodes sharing a tree group id, e.g. "[Level1]".
    /// </summary>
    public class NodeGroupTreeItem : TreeViewItem, IDisposable
    {
        public NodeGroupTreeItem(string header, int sortIndex)
        {
            this.Header = header;
            this.SortIndex = sortIndex;
        }

        /// <summary>
        /// Gets the place of the group among its sibling groups.
        /// </summary>
        public int SortIndex { get; }

        public void Dispose()
        {
            this.Items.OfType<IDisposable>().ToList().ForEach(item => item.Dispose());
            GC.SuppressFinalize(this);
        }
    }
}
