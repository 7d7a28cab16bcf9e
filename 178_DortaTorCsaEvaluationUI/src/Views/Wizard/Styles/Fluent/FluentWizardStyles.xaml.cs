/*
 * Code-behind handlers for the Fluent wizard styles: the edit click finds the ancestor Grid named
 * PopupParentGrid, opens the first BalloonPopup among its children and stores it, and the close
 * click hides the stored popup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using DortaTor.Csa.Evaluation.UI.Extensions;
using DortaTor.Csa.UI.Rad.Controls.Views;
using System.Linq;
using Telerik.Windows.Controls;

namespace DortaTor.Csa.Evaluation.UI.Views.Wizard.Styles.Fluent
{
    public partial class FluentWizardStyles : ResourceDictionary
    {
        private BalloonPopup popup;

        private void EditWizardStepPropertiesButton_Click(object sender, RoutedEventArgs e)
        {
            var grid = (sender as UIElement).FindParentByName<System.Windows.Controls.Grid>("PopupParentGrid");

            popup = grid?.Children.OfType<BalloonPopup>().FirstOrDefault();

            // With no such grid or popup, the click only sets the field to null.
            if (popup != null)
                {
                popup.IsOpen = true;
                popup.Visibility = Visibility.Visible;
                }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            popup.IsOpen = false;
            popup.Visibility = Visibility.Collapsed;
        }

        private void DeviceParameterComboBoxOnKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is RadComboBox combox)
                combox.IsDropDownOpen = true;
        }
    }
}
