/*
 * Code-behind for a view that binds to itself by setting its DataContext to this; the chip mouse
 * handler does nothing.
 */
using System.Windows.Input;
using DortaTor.Csa.UI.Views;

namespace Board.Linduino.Views
{
    public partial class LinduinoView : ObjectNodeViewBase
    {
        public LinduinoView ()
        {
            InitializeComponent();
            DataContext = this;
        }

        private void ChipMouseLeftButtonDown (object sender, MouseButtonEventArgs e)
        {
        }
    }
}
