using System;
using System.Windows.Controls;

using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.UI.ViewModels;

namespace DortaTor.Csa.Evaluation.UI.Views
{
    /// <summary>
    /// This is the button that holds a chip for navigation
    /// </summary>
    public class ChipViewNavigationButtonView : UserControl
    {
        private ChipViewModel chipViewModel;

        private bool _contentLoaded;

        /// <summary>
        /// Creates the navigation button for the chip passed
        /// </summary>
        public ChipViewNavigationButtonView(ChipBase chip)
        {
            this.InitializeComponent();
            // One view model, built from the chip, is both the bindings' source and the stored
            // field.
            this.DataContext = this.chipViewModel = new ChipViewModel(chip);
        }

        /// <summary>
        /// Loads the XAML markup at most once; any later call returns early because _contentLoaded
        /// is already set.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
            Uri resourceLocator = new Uri("/DortaTor.Csa.Evaluation.UI;component/views/chipviewnavigationbuttonview.xaml", UriKind.Relative);

            System.Windows.Application.LoadComponent(this, resourceLocator);
        }
    }
}
