using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Enumerations;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// A block with a drilldown provider which implements the IRuntimeClickable interface but leaves the RuntimeClicked method undefined.
    /// </summary>    
    public abstract class DrilldownOnClickBlockBase : EnableStateOnClickBlockBase, IDrilldownProvider
    {
        /// <summary>
        /// HasDrilldown reads DrilldownAction from this value without a null check, so subclasses
        /// should assign it before HasDrilldown is read.
        /// </summary>
        public DrilldownSpecification Drilldown { get; protected set; }

        public bool HasDrilldown => this.Drilldown.DrilldownAction != DrilldownActionEnum.None;
    }
}
