namespace DortaTor.Csa.UI.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// List view whose entries can be dragged, carrying the selected items.
    /// </summary>
    public class DragDropListView : ListView
    {
        public static readonly DependencyProperty IsItemDragEnabledProperty =
            DependencyProperty.Register("IsItemDragEnabled", typeof(bool), typeof(DragDropListView), new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether entries can be dragged.
        /// </summary>
        public bool IsItemDragEnabled
        {
            get => (bool)this.GetValue(IsItemDragEnabledProperty);
            set => this.SetValue(IsItemDragEnabledProperty, value);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DragDropListViewItem(this);
        }
    }
}
