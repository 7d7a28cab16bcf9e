// Stands in for Telerik UI for WPF: the drag-and-drop manager (drag start on an element, handed to WPF's own
// drag and drop), the diagram's background grid cell size, and the combo box item.
namespace Telerik.Windows.DragDrop
{
    using System.Windows;
    using System.Windows.Input;

    public delegate void DragInitializeEventHandler(object sender, DragInitializeEventArgs e);

    public class DragInitializeEventArgs : RoutedEventArgs
    {
        public DragInitializeEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }

        public object Data { get; set; }

        public DragDropEffects AllowedEffects { get; set; }
    }

    /// <summary>
    /// Raises DragInitialize when the left button is held down and the mouse moves over an element that has a
    /// handler; data that a handler sets is dragged with WPF's drag and drop.
    /// </summary>
    public static class DragDropManager
    {
        public static readonly RoutedEvent DragInitializeEvent = EventManager.RegisterRoutedEvent(
            "DragInitialize", RoutingStrategy.Bubble, typeof(DragInitializeEventHandler), typeof(DragDropManager));

        public static void AddDragInitializeHandler(DependencyObject element, DragInitializeEventHandler handler)
        {
            if (element is UIElement uiElement)
            {
                uiElement.AddHandler(DragInitializeEvent, handler);
                uiElement.PreviewMouseMove -= OnPreviewMouseMove;
                uiElement.PreviewMouseMove += OnPreviewMouseMove;
            }
        }

        private static void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && e.OriginalSource is UIElement source)
            {
                var args = new DragInitializeEventArgs(DragInitializeEvent, source);
                source.RaiseEvent(args);
                if (args.Data != null)
                {
                    System.Windows.DragDrop.DoDragDrop(source, args.Data, args.AllowedEffects);
                }
            }
        }
    }
}

namespace Telerik.Windows.Controls.Diagrams.Primitives
{
    using System.Windows;

    /// <summary>
    /// The cell size of a diagram's background grid, as an attached property.
    /// </summary>
    public static class BackgroundGrid
    {
        public static readonly DependencyProperty CellSizeProperty = DependencyProperty.RegisterAttached(
            "CellSize", typeof(Size), typeof(BackgroundGrid), new PropertyMetadata(new Size(20, 20)));

        public static Size GetCellSize(DependencyObject element) => (Size)element.GetValue(CellSizeProperty);

        public static void SetCellSize(DependencyObject element, Size value) => element.SetValue(CellSizeProperty, value);
    }
}

namespace Telerik.Windows.Controls
{
    public class RadComboBoxItem : System.Windows.Controls.ComboBoxItem
    {
    }
}
