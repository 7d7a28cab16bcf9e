/*
 * Code-behind for a board view that highlights one chip rectangle at a time when it is clicked.
 * The click handler resolves the sender to a rectangle, resets to 1 the stroke of every rectangle
 * inside the grids on MainCanvas, then sets the selected rectangle's stroke to 2.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Views;

namespace Board.CsaControllers.Views
{
    /// <summary>
    /// Interaction logic for HsdacGenericEvbView.xaml
    /// </summary>
    public partial class HsdacGenericEvbView : ObjectNodeViewBase
    {
        public HsdacGenericEvbView()
        {
            this.InitializeComponent();
        }

        private void ChipMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Rectangle selectedRectangle = null;
            // Clicking the chip's text label selects the GenericChip rectangle, so the label and
            // the shape act as one target.
            if (sender == this.GenericChipText)
            {
                selectedRectangle = this.GenericChip;
            }
            else if (sender.GetType() == typeof(Rectangle))
            {
                selectedRectangle = sender as Rectangle;
            }

            if (selectedRectangle != null)
            {
                foreach (var child in this.MainCanvas.Children)
                {
                    // Only rectangles directly inside Grid children of MainCanvas are reset, and
                    // rectangles placed straight on the canvas keep their thickness.
                    if (child.GetType() == typeof(Grid))
                    {
                        foreach (var gChild in (child as Grid).Children)
                        {
                            if (gChild.GetType() == typeof(Rectangle))
                            {
                                (gChild as Rectangle).StrokeThickness = 1;
                            }
                        }
                    }
                }

                // This is set after the reset loop so the selected rectangle ends up as the only
                // one with a thick stroke.
                selectedRectangle.StrokeThickness = 2;
                selectedRectangle = null;
            }
        }
    }
}
