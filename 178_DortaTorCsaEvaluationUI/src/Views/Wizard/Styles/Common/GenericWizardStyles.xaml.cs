/*
 * Code-behind handlers for the generic wizard styles. On load, a button bound to a
 * WizardButtonViewModel gets an error indicator in its nearest parent Grid, wired to the view
 * model's Click, and on unload that grid's indicators are removed. The popup field links the two
 * popup handlers: the edit click opens the first BalloonPopup in the nearest parent Panel and
 * stores it, and the close click hides the stored one.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DortaTor.Csa.Evaluation.UI.Extensions;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.UI.Rad.Controls.Views;
using Telerik.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;
using System.Linq;
namespace DortaTor.Csa.Evaluation.UI.Views.Wizard.Styles.Common
{
    public partial class GenericWizardStyles : ResourceDictionary
    {
        /// <summary>
        /// Holds the popup from the most recent edit click; the close handler acts on whatever it
        /// holds.
        /// </summary>
        private BalloonPopup popup;

        private void WizardButtonOnLoaded(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var viewmodel = button?.DataContext as WizardButtonViewModel;
            var parent = button?.ParentOfType<Grid>();

            // The indicator is added only when the button has a WizardButtonViewModel context and
            // sits inside a Grid; otherwise loading does nothing.
            if (viewmodel != null && parent != null)
            {
               var indicator = parent.Children.AddErrorIndicator(() => viewmodel.Click(), button);
                // The negative top margin lifts the indicator 6 units above its layout slot.
                indicator.Margin = new Thickness(0, -6, 0, 0);

            }
        }

        private void WizardButtonOnUnLoaded(object sender, RoutedEventArgs e)
        {
            // Removes every error indicator in the nearest parent grid, the one used on load,
            // including ones added for sibling buttons.
            var grid = (sender as UIElement)?.ParentOfType<Grid>();
            if (grid == null) return;
            grid.Children.RemoveErrorIndicators();
        }



        private void DeviceParameterComboBoxOnKeyDown(object sender, KeyEventArgs e)
        {
            (sender as RadComboBox).IsDropDownOpen = true;
        }

        private void EditWizardStepParameterPropertiesButton_Click(object sender, RoutedEventArgs e)
        {
            var panel = (sender as UIElement)?.ParentOfType<Panel>();
            popup = panel?.Children.OfType<BalloonPopup>().FirstOrDefault();

            popup.IsOpen = true;
            popup.Visibility = Visibility.Visible;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            popup.IsOpen = false;
            popup.Visibility = Visibility.Collapsed;
        }


    }
}
