using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using DortaTor.Csa.Evaluation.UI.Device.Blocks;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Rad.Controls;

namespace DortaTor.Csa.Evaluation.UI.Resources.Themes.Vista
{
    /// <summary>
    /// <see cref="VistaBlockStyles"/> contains design styles for the 
    /// <see cref="DeviceDiagramShape"/>s.
    /// </summary>
    public partial class VistaBlockStyles : ResourceDictionary
    {
        /// <summary>
        /// Handles the mouse click for controls on Block's that extend <see cref="DeviceBlock"/>.
        /// </summary>
        /// <param name="sender">The specific control sending the request.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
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
            // When we respond to a radimagebutton or a listbox item getting
            // clicked, try to assume that our DataContext will be a
            // DeviceDiagramShape.  If it is null, we can leave without
            // doing anything.
            var ddi = (sender as FrameworkElement)?.DataContext as DeviceDiagramShape;

            if (ddi == null)
            {
                return;
            }

            // If our diagram item is in RuntimeMode, we expect the underlying
            // object to implement IRuntimeClickable.  We can call RuntimeClicked
            // on it safely if we cast and find it to do this.
            if (ddi.IsRuntimeMode)
            {
                // In runtime mode the click is passed on only when the shape is IRuntimeClickable,
                // and selection is never changed, even when it is not.
                ddi.RunIfType<IRuntimeClickable>(rtc =>
                {
                    rtc.RuntimeClicked(isDoubleClick);
                });
                return;
            }

            // Not IRuntimeClickable nor RuntimeMode means we are selected 
            // in a Diagram while we are Design Mode.  We can do that here.
            ddi.IsSelected = true;
        }

        private void CustomFrameNavigated(object sender, NavigationEventArgs e)
        {
            sender.RunIfType<Frame>(f =>
            {
                var cb = f.DataContext as CustomBlockV2;
                if (cb == null)
                {
                    return;
                }
                // The frame is refreshed after navigation only while the custom block reports that
                // its content is being updated.
                if(cb.UpdatingContent)
                    f.Refresh();
            });
        }
    }
}
