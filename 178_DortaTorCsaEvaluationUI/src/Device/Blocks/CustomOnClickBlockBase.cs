using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.UI;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// A minimal block which implements the IRuntimeClickable interface but leaves the RuntimeClicked method undefined.
    /// </summary>
    public abstract class CustomOnClickBlockBase : Block, IRuntimeClickable
    {
        /// <summary>
        /// Subclasses provide the whole click behaviour. No enabled-state check is made here before
        /// it runs.
        /// </summary>
        public abstract void RuntimeClicked(bool isDoubleClick);
    }
}
