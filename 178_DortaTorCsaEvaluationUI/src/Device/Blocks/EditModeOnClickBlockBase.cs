using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.UI;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// A block which implements the IRuntimeClickable interface by entering edit mode when clicked while enabled.
    /// </summary>    
    public abstract class EditModeOnClickBlockBase : Block, IRuntimeClickable
    {
        /// <summary>
        /// Clicks on a disabled block are ignored. Single and double clicks both enter edit mode.
        /// </summary>
        public void RuntimeClicked(bool isDoubleClick)
        {
            if (this.IsEnabled)
            {
                this.IsInEditMode = true;
            }
        }
    }
}
