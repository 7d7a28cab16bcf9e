/*
 * A list view item that starts a move drag of the items chosen when the left button went down. On
 * press it records either the whole current selection (if this item is selected) or only its own
 * data item. On a later mouse move with the button held, it reselects exactly those items and
 * hands the parent's SelectedItems to DoDragDrop.
 */
namespace DortaTor.Csa.UI.Controls
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class DragDropListViewItem : ListViewItem
    {
        private DragDropListView parentListView;
        private System.Collections.IList moveItems;
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Reviewed, potentially used for dependency injection.")]
        private Point moveStart;

        public DragDropListViewItem(DragDropListView parentListView)
        {
            this.parentListView = parentListView;
            this.PreviewMouseLeftButtonDown += this.PreviewMouseLeftButtonDownEventHandler;
            this.MouseMove += this.MouseMoveEventHandler;
        }

        private void PreviewMouseLeftButtonDownEventHandler(object sender, MouseButtonEventArgs e)
        {
            this.moveStart = e.GetPosition(null);
            if (this.IsSelected)
            {
                // The selection is copied into a new list, so clearing SelectedItems in the move
                // handler does not empty the recorded items.
                this.moveItems = this.parentListView.SelectedItems.Cast<object>().ToList();
            }
            else
            {
                // An unselected item maps its container back to its data item, so only that one
                // item is dragged.
                this.moveItems = new object[] { this.parentListView.ItemContainerGenerator.ItemFromContainer(this) };
            }
        }

        private void MouseMoveEventHandler(object sender, MouseEventArgs e)
        {
            // moveItems stays null until a press reaches this item, so a move without an earlier
            // press here starts no drag.
            if (this.parentListView.IsItemDragEnabled && e.LeftButton == MouseButtonState.Pressed
                    && this.moveItems != null)
            {
                // The selection is reset to exactly the recorded items so that the drag data
                // matches them.
                this.parentListView.SelectedItems.Clear();
                foreach (var item in this.moveItems)
                {
                    this.parentListView.SelectedItems.Add(item);
                }

                if (this.parentListView.SelectedItems.Count > 0)
                {
                    // DoDragDrop runs until the drop ends, and the parent's live SelectedItems
                    // collection is passed as the data.
                    DragDrop.DoDragDrop(this, this.parentListView.SelectedItems, DragDropEffects.Move);
                }
            }
        }
    }
}
