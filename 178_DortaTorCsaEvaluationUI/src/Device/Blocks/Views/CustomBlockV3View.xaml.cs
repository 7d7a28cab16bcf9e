/*
 * Code-behind for a custom diagram block that moves its content items by mouse in design mode and,
 * in run mode, forwards clicks and flips bool parameters. A design-mode left press on an item
 * records it in movingItem and sets movingEnabled. Later mouse moves over the grid write the
 * pointer position into the item's CustomContentItem tag until a release or the pointer leaving
 * ends the drag. After the first mouse-down, grid resizes pull tagged items back inside and cap
 * text block sizes. Canvas load and resize queue a pass that caps each text block's width at the
 * room to its right.
 */
namespace DortaTor.Csa.Evaluation.UI.Device.Blocks.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Linq;
    using System.Windows.Controls.Primitives;

    using DortaTor.Csa.Evaluation.Devices.ViewModels;
    using DortaTor.Csa.Evaluation.UI.Device.Models;
    using DortaTor.Csa.UI;

    using Path = System.Windows.Shapes.Path;
    using Rectangle = System.Windows.Shapes.Rectangle;
    using DortaTor.Csa.Evaluation.UI.Device.Controls;

    /// <summary>
    /// Interaction logic for CustomBlockV3View.xaml
    /// </summary>
    public partial class CustomBlockV3View
    {
        /// <summary>
        /// Set by a design-mode press on an item and cleared on release or leave; moves are ignored
        /// while it is false.
        /// </summary>
        private bool movingEnabled;
        /// <summary>
        /// The dragged element; OnCustomBlockSizeChanged also assigns each tagged child to it in
        /// turn, so after a resize it points at the last one handled.
        /// </summary>
        private FrameworkElement movingItem;
        public CustomBlockV3View()
        {
            this.InitializeComponent();
        }
        private static void ResizeCanvasTextBlocks(Canvas canvas)
        {
            // Deferred to ContextIdle so the canvas has been laid out and ActualWidth is current.
            // Canvas 200 wide: a text at left 150 gets MaxWidth 50, one at left 250 gives -50 and
            // falls back to 200. A text without Canvas.Left yields NaN, which also falls back.
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() => canvas.Children.OfType<TextBlock>().ForEach(t=> 
            {
                double maxWidth = canvas.ActualWidth - Canvas.GetLeft(t);
                t.MaxWidth = maxWidth > 0 ? maxWidth : canvas.ActualWidth;

            })), DispatcherPriority.ContextIdle, null);
        }
        
        /// <summary>
        /// In runtime mode the click and its double-click flag go to the shape through RunIfType
        /// for IRuntimeClickable; in design mode the shape is only selected. A sender whose
        /// DataContext is not a DeviceDiagramShape does nothing.
        /// </summary>
        private void ProcessMouseClick(object sender, bool isDoubleClick)
        {
            var element = sender as FrameworkElement;
            var deviceDiagramShape = element?.DataContext as DeviceDiagramShape;
            if (deviceDiagramShape != null)
            {
                if (deviceDiagramShape.IsRuntimeMode)
                {
                    deviceDiagramShape.RunIfType<IRuntimeClickable>(rtc => rtc.RuntimeClicked(isDoubleClick));
                }
                else
                {
                    deviceDiagramShape.IsSelected = true;
                }
            }
        }

        private void OnCustomBlockMouseMove(object sender, MouseEventArgs e)
        {
            Grid grid = (Grid)sender;
            
            if (this.movingEnabled)
            {
                // The pointer position is used directly as the item's top-left corner, not offset
                // by the point where it was grabbed.
                var position = e.GetPosition(grid);
                var moveX = position.X;
                var moveY = position.Y;
                // The move happens only if both edges fit, with no clamping: grid 300 wide, item
                // 80 wide, pointer X 250 gives 330, so the move is dropped.
                if (movingItem.DesiredSize.Width + moveX <= grid.RenderSize.Width)
                {
                    if (movingItem.DesiredSize.Height + moveY <= grid.RenderSize.Height)
                    {
                        MoveItem(grid, moveX, moveY);
                    }
                }
            }
        }
        private void MoveItem(Grid grid,double x,double y)
        {
            if (movingItem !=null)
            {
                // Only an item whose Tag is a CustomContentItem moves, through its X and Y; any
                // other element is untouched.
                var item = movingItem.Tag as CustomContentItem;
                if (item != null)
                {
                    CustomContentItem element = item;
                    element.X = x;
                    element.Y = y;
                }
            }
        }
        private void OnItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            CustomBlock customBlock = element?.DataContext as CustomBlock;
            DeviceDiagramShape deviceDiagramShape = customBlock?.Parent as DeviceDiagramShape;
            // Only design mode starts a drag, and only for an item whose CustomBlock has a
            // DeviceDiagramShape parent; handling the event keeps it from bubbling to enclosing
            // elements.
            if (deviceDiagramShape != null && !deviceDiagramShape.IsRuntimeMode)
            {
                this.movingItem = element;
                this.movingEnabled = true;
                e.Handled = true;
            }
        }
        /// <summary>
        /// Ending the drag on leave means a release outside the block cannot leave the item
        /// tracking the pointer when it returns.
        /// </summary>
        private void OnCustomBlockMouseLeave(object sender, MouseEventArgs e)
        {
            this.movingEnabled = false;
        }
        
        private void OnCustomBlockMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.movingEnabled = false;
        }
        
        private void OnCustomBlockSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Grid grid = (Grid)sender;

            // First throws when the grid holds no Canvas, and the cast throws on a child that is
            // not a FrameworkElement. Children without a Tag and Path shapes are skipped.
            foreach (FrameworkElement childItem in grid.Children.OfType<Canvas>().First().Children.Cast<FrameworkElement>())
            {
                if (childItem.Tag != null)
                {
                    this.movingItem = childItem;
                    if (!(this.movingItem is Path))
                    {
                        Point position = childItem.TranslatePoint(new Point(0, 0), grid);

                        SetMaxSize(grid);

                        // Items at least as wide as the grid stay put. Otherwise an overflowing
                        // right edge is pulled back: grid 200 wide, item 80 wide at X 150 reaches
                        // 230 and moves to X 120.
                        if(position.X + childItem.ActualWidth > grid.ActualWidth && childItem.ActualWidth < grid.ActualWidth)
                        {
                            // Each axis is corrected on its own. The second call passes the X
                            // set by this move.
                            position.X = grid.ActualWidth - childItem.ActualWidth;
                            MoveItem(grid, position.X, position.Y);
                        }

                        // The bottom edge follows the same rule: grid 100 high, item 30 high at Y
                        // 90 moves to Y 70.
                        if(position.Y + childItem.ActualHeight > grid.ActualHeight && childItem.ActualHeight < grid.ActualHeight)
                        {
                            MoveItem(grid, position.X, grid.ActualHeight - childItem.ActualHeight);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Limits a TextBlock to the room from its top-left corner to the grid's right and bottom
        /// edges: grid 200x100, text at (50,40) gets MaxWidth 150 and MaxHeight 60. If the room is
        /// zero or less, the earlier limit stays.
        /// </summary>
        private void SetMaxSize(Grid grid)
        {
            if (this.movingItem is TextBlock)
            {
                TextBlock textBlock = (TextBlock)this.movingItem;
                Point position = movingItem.TranslatePoint(new Point(0, 0), grid);

                double maxHeightFromTop = grid.ActualHeight - position.Y;
                if (maxHeightFromTop > 0)
                    textBlock.MaxHeight = maxHeightFromTop;

                double maxWidthFromLeft = grid.ActualWidth - position.X;
                if (maxWidthFromLeft > 0)
                    textBlock.MaxWidth = maxWidthFromLeft;
            }
        }

        /// <summary>
        /// Removes the size handler added in OnCustomBlockMouseDown.
        /// </summary>
        private void OnCustomBlockUnloaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if(element!=null)
                element.SizeChanged -= OnCustomBlockSizeChanged;
        }

        private void OnCustomBlockMouseDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                // Unsubscribing first keeps one subscription no matter how many presses arrive;
                // resizes are handled only after the first press.
                element.SizeChanged -= OnCustomBlockSizeChanged;
                element.SizeChanged += OnCustomBlockSizeChanged;
            }
        }
        private void OnCustomCanvasLoaded(object sender, RoutedEventArgs e)
        {
            var canvas = sender as Canvas;
            if (canvas != null)
            {
                // Caps text widths as soon as the canvas loads, before any resize.
                ResizeCanvasTextBlocks(canvas);
            }
        }
        private void OnCustomCanvasSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Canvas canvas = sender as Canvas;
            if (canvas != null)
            {
                ResizeCanvasTextBlocks(canvas);
            }
        }

        /// <summary>
        /// In run mode a click on the text of an enabled block with a bool parameter flips the
        /// value. The call at the end then runs the design-mode drag start, which does nothing in
        /// run mode; since this is a release, any drag is then ended.
        /// </summary>
        private void OnCustomBlockTextMouseUp(object sender, MouseButtonEventArgs e)
        {
            CustomBlock customBlock = (sender as FrameworkElement)?.DataContext as CustomBlock;
            DeviceDiagramShape diagramShape = customBlock?.Parent as DeviceDiagramShape;
            if (diagramShape != null)
            {
                if (diagramShape.IsRuntimeMode && customBlock.IsEnabled)
                {
                    DeviceParameterViewModel<bool> deviceParameterViewModel = customBlock.ViewModel as DeviceParameterViewModel<bool>;
                    if (deviceParameterViewModel != null)
                    {
                        // Handling the event keeps ordinary mouse-up handlers on enclosing
                        // elements from reacting to the same click.
                        deviceParameterViewModel.ParameterValue = !deviceParameterViewModel.ParameterValue;
                        e.Handled = true;
                    }
                }
            }
            this.OnItemMouseLeftButtonDown(sender, e);
            this.movingEnabled = false;
        }

        private void OnCustomBlockDeviceParameterControlMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Handling the mouse-up here keeps ordinary handlers on enclosing elements from seeing
            // it.
            e.Handled = true;
        }
    }
}
