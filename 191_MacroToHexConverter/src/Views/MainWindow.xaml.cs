using System.Windows;

namespace MacroToHexConverter.Views
{
    /// <summary>
    /// The converter's window (App.xaml's start-up page): it holds the main view over a <see cref="ViewModels.MainViewModel"/>.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
