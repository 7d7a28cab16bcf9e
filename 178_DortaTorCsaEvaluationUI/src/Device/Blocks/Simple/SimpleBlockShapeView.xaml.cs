/*
 * Code-behind for the simple block shape view; it only loads the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks.Simple
{
    public partial class SimpleBlockShapeView : UserControl
    {
        public SimpleBlockShapeView()
        {
            InitializeComponent();
        }
    }
}
