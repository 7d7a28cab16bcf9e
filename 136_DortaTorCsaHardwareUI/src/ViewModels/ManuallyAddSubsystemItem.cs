/*
 * Attached-hardware tile that marks itself as the manual add-subsystem entry and passes tile size
 * and spacing to the base.
 */
namespace DortaTor.Csa.Hardware.UI.ViewModels
{
    public sealed class ManuallyAddSubsystemItem : AttachedHardwareItem
    {
        public ManuallyAddSubsystemItem(string tileSize, string tileSpacing)
            : base(tileSize, tileSpacing)
        {
        }

        public override bool IsManuallyAddSystem => true;
    }
}
