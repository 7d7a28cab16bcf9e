/*
 * Code-behind for a WPF view that highlights a clicked chip. The left-button handler works out
 * which rectangle was clicked, resets every rectangle inside the Grid children of MainCanvas to
 * stroke thickness 1, and then draws the chosen one at 2. The constructor only loads the XAML
 * component.
 */
using System.Windows;
using System.Windows.Controls;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.UI.Views;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Enumerations;


namespace Board.CsaControllers.Views
{
    /// <summary>
    /// Interaction logic for HsdacGenericEvbView.xaml
    /// </summary>
    public partial class HsdacGenericEvbView : ObjectNodeViewBase
    {
        public HsdacGenericEvbView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A click on the GenericChipText element selects the GenericChip rectangle, and a click on
        /// any Rectangle selects that rectangle. Any other sender leaves rect null, and nothing
        /// changes.
        /// </summary>
        void ChipMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Shapes.Rectangle rect = null;
            if (sender == GenericChipText)
            {
                rect = GenericChip;
            }
            else if (sender.GetType() == typeof(System.Windows.Shapes.Rectangle))
            {
                rect = sender as System.Windows.Shapes.Rectangle;
            }

            if (rect != null)
            {
                // Reset all chips
                foreach (var visual in MainCanvas.Children)
                {
                    // Because the type checks are exact, only Grids that are direct children of
                    // the canvas are reset, and only the Rectangles that are direct children of
                    // those Grids.
                    if (visual.GetType() == typeof(Grid))
                    {
                        var grid = visual as Grid;
                        foreach (var element in grid.Children)
                        {
                            if (element.GetType() == typeof(System.Windows.Shapes.Rectangle))
                            {
                                (element as System.Windows.Shapes.Rectangle).StrokeThickness = 1;
                            }
                        }
                    }
                }
                // Bold selected chip
                rect.StrokeThickness = 2;
                rect = null;
            }
        }
    }
}
