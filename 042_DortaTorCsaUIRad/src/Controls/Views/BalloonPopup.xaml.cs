/*
 * A WPF popup shows a balloon with a header, content and a brush, and places itself next to its
 * target through a custom placement callback. The callback moves the popup sideways so the callout
 * lines up with the target's horizontal centre, and puts it above or below the target depending on
 * the placement. While the popup is open, it listens to the parent window's move and resize events
 * and nudges its offset so it stays with the window. Closing the popup removes those handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using DortaTor.Csa.UI.Controls;

namespace DortaTor.Csa.UI.Rad.Controls.Views
{
    public partial class BalloonPopup
    {
        public static readonly DependencyProperty CustomCalloutPlacementProperty =
        DependencyProperty.Register("CustomCalloutPlacement", typeof(BalloonPlacement), typeof(BalloonPopup));

        public static readonly DependencyProperty BalloonBrushProperty = DependencyProperty.Register(
        "BalloonBrush", typeof(SolidColorBrush), typeof(BalloonPopup));

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
        "Header", typeof(string), typeof(BalloonPopup));

        public static readonly DependencyProperty BalloonPopupContentProperty = DependencyProperty.Register(
        "BalloonPopupContent", typeof(object), typeof(BalloonPopup));

        private const int CalloutMiddleDistance = 50;
        private const int GridMargin = 5;
        
        private Window parentWindow;

        public BalloonPopup()
        {
            InitializeComponent();
            // WPF calls this callback to place the popup when Placement is Custom.
            CustomPopupPlacementCallback = PlacementForPopup;
        }

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public object BalloonPopupContent
        {
            get { return GetValue(BalloonPopupContentProperty); }
            set { SetValue(BalloonPopupContentProperty, value); }
        }

        public BalloonPlacement CustomCalloutPlacement
        {
            get { return (BalloonPlacement)GetValue(CustomCalloutPlacementProperty); }
            set { SetValue(CustomCalloutPlacementProperty, value); }
        }

        public SolidColorBrush BalloonBrush
        {
            get { return (SolidColorBrush)GetValue(BalloonBrushProperty); }
            set { SetValue(BalloonBrushProperty, value); }
        }

        /// <summary>
        /// Worked example for BottomLeft with a 40x20 target, a 200x100 popup and offset (0,0):
        /// xDelta is 50-20=30 and yDelta is 100, so x is -5-30=-35 and y is -5-100=-105, which puts
        /// the popup above the target. Only one placement is returned, so WPF has no other position
        /// to fall back to.
        /// </summary>
        public CustomPopupPlacement[] PlacementForPopup(Size popupSize, Size targetSize, Point offset)
        {
            var xDelta = CalculateXDelta(popupSize, targetSize);
            var yDelta = CalculateYDelta(popupSize, targetSize);

            var xWithMargin = offset.X - GridMargin;
            var yWithMargin = offset.Y - GridMargin;

            var isTopPlacement = CustomCalloutPlacement == BalloonPlacement.TopLeft ||
                                 CustomCalloutPlacement == BalloonPlacement.TopRight;
            
            var x = xWithMargin - xDelta;
            var y = isTopPlacement ? yWithMargin + yDelta : yWithMargin - yDelta;

            var point = new Point(x, y);
            var placement = new CustomPopupPlacement(point, PopupPrimaryAxis.Vertical);

            return new[] { placement };
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == IsOpenProperty)
            {
                // The window is looked up again on every IsOpen change, and the handlers are
                // attached or removed on that window.
                parentWindow = this.VisualParent<Window>();

                if (parentWindow != null && IsOpen)
                {
                    parentWindow.LocationChanged += WindowOnLocationChanged;
                    parentWindow.SizeChanged += WindowOnLocationChanged;
                    FollowParentWindow();
                }
                else if (parentWindow != null)
                {
                    parentWindow.LocationChanged -= WindowOnLocationChanged;
                    parentWindow.SizeChanged -= WindowOnLocationChanged;
                }
            }

            base.OnPropertyChanged(e);
        }

        private double CalculateXDelta(Size popupSize, Size targetSize)
        {
            if (CustomCalloutPlacement == BalloonPlacement.BottomLeft ||
                CustomCalloutPlacement == BalloonPlacement.TopLeft)
            {
                // With this delta, the point 5+50 units in from the popup's left edge sits over
                // the target's centre. For example, x + 55 works out to offset.X + targetWidth/2.
                return CalloutMiddleDistance - targetSize.Width / 2;
            }

            // This mirrors the left case: the point 5+50 units in from the popup's right edge sits
            // over the target's centre.
            return popupSize.Width - 2 * GridMargin - CalloutMiddleDistance - targetSize.Width / 2;
        }

         private double CalculateYDelta(Size popupSize, Size targetSize)
         {
             if (CustomCalloutPlacement == BalloonPlacement.TopLeft ||
                 CustomCalloutPlacement == BalloonPlacement.TopRight)
             {
                 // For top placements, y becomes offset + targetHeight - 5, so the popup starts
                 // just under the target's bottom edge.
                 return targetSize.Height;    
             }

             // For bottom placements, subtracting the popup's full height puts the popup's lower
             // edge 5 units above the target's top.
             return popupSize.Height;
         }

        private void OnCloseButtonPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Setting IsOpen to false goes through OnPropertyChanged, which removes the window
            // handlers.
            IsOpen = false;
        }
        
        private void WindowOnLocationChanged(object sender, System.EventArgs eventArgs)
        {
            FollowParentWindow();
        }

        private void FollowParentWindow()
        {
            if (IsOpen && parentWindow != null)
            {
                // Changing VerticalOffset makes WPF place the popup again. The second step
                // restores the original value, so the net offset stays the same.
                VerticalOffset += 1;
                VerticalOffset -= 1;
            }
        }
    }
}
