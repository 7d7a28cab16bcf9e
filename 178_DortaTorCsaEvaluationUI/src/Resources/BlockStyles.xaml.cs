using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Navigation;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.Evaluation.UI.Device.Blocks;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using DortaTor.Csa.UI.Rad.Controls;

namespace DortaTor.Csa.Evaluation.UI.Resources
{
    /// <summary>
    /// Interaction logic for BlockStyles.xaml
    /// </summary>
    public partial class BlockStyles : ResourceDictionary
    {
        /// <summary>
        /// Single Mouse Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnMouseClick(object sender, RoutedEventArgs e)
        {
            // A single click selects the shape in design mode; in runtime mode it is forwarded
            // with isDoubleClick false.
            ProcessMouseClick(sender, false);
        }

        /// <summary>
        /// Double Mouse click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // Same path as a single click, but runtime-clickable shapes receive isDoubleClick
            // true.
            ProcessMouseClick(sender, true);
        }

        /// <summary>
        /// Process mouse click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="isDoubleClick"></param>
        private void ProcessMouseClick(object sender, bool isDoubleClick)
        {
            // Senders that are not framework elements, or whose data context is not a diagram
            // shape, are ignored.
            var element = sender as FrameworkElement;
            if ((element?.DataContext is DeviceDiagramShape deviceDiagramShape))
            {
                if (deviceDiagramShape.IsRuntimeMode)
                {
                    // Shapes that do not implement IRuntimeClickable do nothing in runtime mode.
                    deviceDiagramShape.RunIfType<IRuntimeClickable>(rtc => rtc.RuntimeClicked(isDoubleClick));
                }
                else
                {
                    // Outside runtime mode a click only selects the shape, for both single and
                    // double clicks.
                    deviceDiagramShape.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Helper that solves the back navigation issue.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void CustomFrame_Navigated(object sender, NavigationEventArgs e)
        {
            sender.RunIfType<Frame>(f =>
            {
                // If the properties panel has changed the value, we need to go back to the previous page to load the settings window.
                var customBlockV2 = f.DataContext as CustomBlockV2;
                // Going back happens only for a CustomBlockV2 context with ColorUpdate set and
                // history to return to; otherwise the new page stays.
                if (customBlockV2 != null && customBlockV2.UpdatingContent && f.CanGoBack)
                {
                    f.GoBack();
                } 
            });
        }
    }
}
