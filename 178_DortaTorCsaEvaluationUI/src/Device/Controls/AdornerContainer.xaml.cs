/*
 * Hosts content inside an enclosing Popup and lets the user drag it by its title and close it with
 * a button. GetPopup walks up the logical tree to find that Popup, and closing, title presses and
 * drag deltas all act on it, doing nothing when none is found. A press on the title switches the
 * popup to relative placement and re-raises the mouse event on the drag thumb, so the thumb's
 * DragDelta events then shift the popup offsets. Once loaded, the control takes focus and passes
 * it on to the next element.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace DortaTor.Csa.Evaluation.UI.Device.Controls
{
    /// <summary>
    /// Movable container for popup adorner contents.
    /// </summary>
    public partial class AdornerContainer : UserControl
    {     
        /// <summary>
        /// Initializes a new instance of the <see cref="AdornerContainer"/> class.
        /// </summary>
        public AdornerContainer()
        {
            InitializeComponent();

            // Focusing the container first makes the Next traversal start from this control, so
            // keyboard focus lands on the element after it rather than staying wherever it was.
            Loaded += (sender, args) =>
                {
                    Focus();
                    MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                };
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get { return TitleTextBlock.Text; }
            set { TitleTextBlock.Text = value; }
        }

        /// <summary>
        /// Gets or sets the contents.
        /// </summary>
        /// <value>The contents.</value>
        public UIElement ContentElement
        {
            // Returns null when the content is not a UIElement, for example a plain string.
            get { return RuntimeContent.Content as UIElement; }
            set { RuntimeContent.Content = value; }
        }        

        /// <summary>
        /// Close the window.
        /// </summary>
        public void Close()
        {
            // With no enclosing popup only the redraw request runs; otherwise the popup is closed
            // and its width is set to 0.
            Popup popup = GetPopup();
            InvalidateVisual();
            if (popup != null)
            {
                popup.IsOpen = false;
                popup.Width = 0;
            }
        }

        /// <summary>
        /// Move the contents.
        /// </summary>
        /// <param name="popup">The popup.</param>
        /// <param name="deltaX">The delta X.</param>
        /// <param name="deltaY">The delta Y.</param>
        static void Move(Popup popup, double deltaX, double deltaY)
        {
            // Offsets are accumulated, so deltas add up across calls: a VerticalOffset of 100
            // moved by deltaY -15 becomes 85. The popup must not be null.
            popup.VerticalOffset = popup.VerticalOffset + deltaY;
            popup.HorizontalOffset = popup.HorizontalOffset + deltaX;
        }

        private void TitleTextBlockOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            Popup popup = GetPopup();
            if (popup != null)
            {
                // Relative placement measures the offsets from the placement target's top-left
                // corner. The same mouse-button event is then re-raised on the thumb so a drag
                // begins from the title press.
                popup.Placement = PlacementMode.Relative;
                DragHandleThumb.RaiseEvent(e);
            }
        }

        private void DragHandleThumbOnDragDelta(object sender, DragDeltaEventArgs e)
        {
            Popup popup = GetPopup();
            if (popup != null)
            {
                Move(popup, e.HorizontalChange, e.VerticalChange);
                // Redraws after every offset change so the moved content repaints.
                InvalidateVisual();
            }
        }

        private Popup GetPopup()
        {
            // Returns the nearest Popup among the logical ancestors, or null when the chain ends
            // without one.
            for (DependencyObject parent = LogicalTreeHelper.GetParent(this);
                parent != null;
                parent = LogicalTreeHelper.GetParent(parent))
            {
                Popup popup = parent as Popup;
                if (popup != null)
                {
                    return popup;
                }
            }
            return null;
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
