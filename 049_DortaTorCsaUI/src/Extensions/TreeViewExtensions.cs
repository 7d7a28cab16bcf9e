/*
 * Recursively expands or collapses every TreeViewItem below a given item, setting each
 * descendant's IsExpanded only after that descendant's own children have been handled.
 */
namespace DortaTor.Csa.UI.Extensions
{
    using System.Linq;
    using System.Windows.Controls;

    public static class TreeViewExtensions
    {
        public static void ExpandAll(this TreeViewItem treeViewItem)
        {
            // Only items that are TreeViewItem containers are visited, so data objects held in
            // Items are skipped. The item this is called on is not changed itself.
            treeViewItem.Items.OfType<TreeViewItem>().ForEach(child =>
                                                              {
                                                                  // A child with no items skips the recursion and is
                                                                  // simply expanded.
                                                                  if (child.Items.Count >= 1)
                                                                  {
                                                                      child.ExpandAll();
                                                                  }

                                                                  child.IsExpanded = true;
                                                              });
        }

        public static void CollapseAll(this TreeViewItem treeViewItem)
        {
            treeViewItem.Items.OfType<TreeViewItem>().ForEach(child =>
                                                              {
                                                                  if (child.Items.Count >= 1)
                                                                  {
                                                                      child.CollapseAll();
                                                                  }

                                                                  // Set after the recursive call, so the deepest items
                                                                  // are collapsed first and this child is closed last.
                                                                  child.IsExpanded = false;
                                                              });
        }
    }
}
