using System.Windows.Controls;
using System.Windows;
using Microsoft.Win32;

namespace MacroToHexConverter.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView()
        {
            // Builds the element tree from MainView.xaml, including SourceFileTxtBox; call it
            // before touching named controls.
            InitializeComponent();
        }
    }
}
