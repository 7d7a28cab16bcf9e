using System.Windows;
using System.Windows.Controls;

namespace DortaTor.Csa.VectorGenerator.UI.Views
{
    /// <summary>
    /// Interaction logic for VectorBlockView.xaml
    /// </summary>
    public partial class VectorBlockView : UserControl
    {
        /// <summary>
        /// VectorBlockView constructor
        /// </summary>
        public VectorBlockView()
        {
            InitializeComponent();
        }

        // set the vector error popup active so it's displayed, rather than becoming a tooltip
        private void VectorBuildErrorIcon_Click(object sender, RoutedEventArgs e)
        {
            // The popup is both opened and made visible here, and nothing in this class closes or
            // hides it again.
            VectorBuildErrorPopup.IsOpen = true;
            VectorBuildErrorPopup.Visibility = Visibility.Visible;
        }
    }
}
