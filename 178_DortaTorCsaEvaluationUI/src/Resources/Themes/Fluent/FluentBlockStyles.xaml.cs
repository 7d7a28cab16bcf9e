/*
 * Code-behind handlers for the Fluent block styles dictionary. Clicks are routed by the sender's
 * DeviceDiagramShape data context: in runtime mode a block implementing IRuntimeClickable receives
 * the click with a double-click flag, otherwise the block is selected.
 */
using DortaTor.Csa.Evaluation.UI.Device.Blocks;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using DortaTor.Csa.UI;
using System.Windows;

namespace DortaTor.Csa.Evaluation.UI.Resources.Themes.Fluent
{
    public partial class FluentBlockStyles : ResourceDictionary
    {
        public void OnMouseClick(object sender, RoutedEventArgs e)
        {
            ProcessMouseClick(sender, false);
        }

        public void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            ProcessMouseClick(sender, true);
        }

        private void ProcessMouseClick(object sender, bool isDoubleClick)
        {
            // Senders that are not framework elements, or not bound to a diagram shape, are
            // ignored.
            if (!(sender is FrameworkElement shape) || !(shape.DataContext is DeviceDiagramShape block)) { return; }

            if (block.IsRuntimeMode)
            {
                block.RunIfType((IRuntimeClickable rtc) => rtc.RuntimeClicked(isDoubleClick));
            }
            else
            {
                block.IsSelected = true;
            }
        }


        private void CustomFrameNavigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            sender.RunIfType<System.Windows.Controls.Frame>(f =>
            {
                if (!(f.DataContext is CustomBlockV2 custBlock)) { return; }
                // A frame bound to a CustomBlockV2 is refreshed after navigation only while the
                // block reports it is updating content, and on load the block updates its frame.
                if (custBlock.UpdatingContent)
                {
                    f.Refresh();
                }
            });
        }

        private void CustomFrameOnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            sender.RunIfType<System.Windows.Controls.Frame>(f =>
            {
                if (!(f.DataContext is CustomBlockV2 custBlock)) { return; }
                custBlock.UpdateFrame();
            });
        }
    }
}
