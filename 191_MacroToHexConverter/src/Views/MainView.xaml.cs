/*
 * Code-behind for a WPF control whose three click handlers pick a source macro file, pick a target
 * text file and show an about box, writing the chosen paths into the MainViewModel held in
 * DataContext.
 */
using System.Windows.Controls;
using System.Windows;
using Microsoft.Win32;
using MacroToHexConverter.ViewModels;

namespace MacroToHexConverter.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every handler assumes DataContext holds a MainViewModel; otherwise this yields null and
        /// the handler throws.
        /// </summary>
        private MainViewModel ViewModel => DataContext as MainViewModel;

        private void OnBrowseSource(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "Macro files (*.acemacro)|*.acemacro|All files (*.*)|*.*" };
            // ShowDialog returns a nullable bool, so a cancelled dialog leaves SourceFile
            // unchanged.
            if (dialog.ShowDialog() == true)
            {
                ViewModel.SourceFile = dialog.FileName;
            }
        }

        private void OnBrowseTarget(object sender, RoutedEventArgs e)
        {
            // The dialog is preset with the current TargetFile so it opens on that name.
            var dialog = new SaveFileDialog { Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*", FileName = ViewModel.TargetFile };
            if (dialog.ShowDialog() == true)
            {
                ViewModel.TargetFile = dialog.FileName;
            }
        }

        private void OnAbout(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(ViewModel.About.AboutBoxContent, "About");
        }
    }
}
