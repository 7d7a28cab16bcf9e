/*
 * Shows given content with a title in a container floating above an adorned element. The
 * constructor builds the container, counter-rotates it against any rotation on that element, and
 * adds it as the only visual child. Measure and arrange pass straight through to the container.
 * Move shifts the adorner within its adorner layer, and Close takes it off that layer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Telerik.Windows.Controls.Diagrams;

namespace DortaTor.Csa.Evaluation.UI.Device.Controls
{
    public class ShapeAdorner : Adorner
    {
        private readonly UIElement adornedElement;
        private readonly AdornerContainer container;

        public ShapeAdorner(UIElement adornedElement, UIElement content, string title) : base(adornedElement)
        {
            this.adornedElement = adornedElement;
            this.container = new AdornerContainer()
            {
                ContentElement = content,
                Title = title,
            };
            TransformGroup transform = adornedElement.RenderTransform as TransformGroup;
            if (transform != null)
            {
                // When several rotations exist, each one overwrites the previous, so only the last
                // angle counts. For example, 30 degrees gives 330, which cancels the element's
                // turn and keeps the container upright.
                foreach (var rotate in transform.Children.OfType<RotateTransform>())
                {
                    container.RenderTransform = new RotateTransform(360 - rotate.Angle);
                }
            }
            // This works with VisualChildrenCount returning 1 and GetVisualChild returning the
            // container for any index, so the container gets rendered.
            this.AddVisualChild(container);
        }
        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }

        public void Close()
        {
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(adornedElement);
            if (adornerLayer != null)
            {
                adornerLayer.Remove(this);
            }
        }

        public void Move(double deltaX, double deltaY)
        {
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(adornedElement);
            if (adornerLayer != null)
            {
                Point locationInAdornerLayer = this.TranslatePoint(new Point(0, 0), adornerLayer);
                // A delta on either axis is set to zero rather than clamped if it would push the
                // top-left past the layer's origin or the far edge past the layer's size. For
                // example, at X=5 a deltaX of -10 lands at -5, so the adorner does not move
                // horizontally.
                deltaX = locationInAdornerLayer.X + deltaX < 0 ? 0 : deltaX;
                deltaY = locationInAdornerLayer.Y + deltaY < 0 ? 0 : deltaY;
                deltaX = locationInAdornerLayer.X + deltaX + this.ActualWidth > adornerLayer.ActualWidth ? 0 : deltaX;
                deltaY = locationInAdornerLayer.Y + deltaY + this.ActualHeight > adornerLayer.ActualHeight ? 0 : deltaY;
                this.VisualOffset = new Vector(this.VisualOffset.X + deltaX, this.VisualOffset.Y + deltaY);
            }
        }


        protected override Visual GetVisualChild(int index)
        {
            return container;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            container.Measure(constraint);
            return this.container.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The container fills the whole final size from the origin, but the size reported back
            // is the container's actual size.
            container.Arrange(new Rect(new Point(0, 0), finalSize));
            return new Size(container.ActualWidth, container.ActualHeight);
        }
    }
}
