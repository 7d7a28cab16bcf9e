using System.Windows;
using DortaTor.Csa.Evaluation.UI.Device.Blocks;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using DortaTor.Csa.Evaluation.UI.Extensions;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.UI.Controls;
using System.Windows.Controls;

namespace DortaTor.Csa.Evaluation.UI.Resources
{
    partial class WizardStyles
    {
        /// <summary>
        /// Elements laid out for button push failed indicator.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void WizardButtonOnLoaded(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var viewModel = button?.DataContext as WizardButtonViewModel;
            // The null-conditional stops at the view model line; a null or non-Button sender still
            // reaches ParentOfType here.
            var parent = button.ParentOfType<Grid>();
            if (viewModel != null && parent != null)
            {
                // The indicator goes into the enclosing Grid, not into the button, so it needs a
                // Grid parent to show at all.
                var icon = parent.Children.AddErrorIndicator(viewModel.Click, button, BalloonPlacement.BottomRight);
                // The negative top margin pulls the icon up by 6 units toward the button's corner.
                icon.Margin = new Thickness(0, -6, 0, 0);
            }
        }

        /// <summary>
        /// Elements removed from main layout for a button push failed indicator.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void WizardButtonOnUnLoaded(object sender, RoutedEventArgs e)
        {
            var element = sender as UIElement;
            // The search looks for the same Grid type used on load.
            var parent = element?.ParentOfType<Grid>();
            if (parent == null)
            {
                return;
            }
            // Every error indicator in that panel is removed, not only the one added for this
            // button.
            parent.Children.RemoveErrorIndicators();
        }
    }

}
