using System.Windows;
using DeviceViewDesigner.ViewModels;
using Telerik.Windows.DragDrop;

namespace DeviceViewDesigner.Views
{
    /// <summary>
    /// Starts dragging a gallery item of the toolbox onto the diagram: the dragged data is the item, whose block the
    /// designer view adds where it is dropped.
    /// </summary>
    public static class ToolboxDragService
    {
        public static void OnDragInitialized(object sender, DragInitializeEventArgs e)
        {
            var item = (e.OriginalSource as FrameworkElement)?.DataContext as BlockGalleryItem;
            if (item != null)
            {
                e.AllowedEffects = DragDropEffects.Copy;
                e.Data = item;
            }
        }
    }
}
