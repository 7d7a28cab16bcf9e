/*
 * Attached-hardware tile that marks itself as the refresh entry and passes tile size and spacing
 * to the base.
 */
namespace DortaTor.Csa.Hardware.UI.ViewModels
{
    public class RefreshAttachedHardwareItem : AttachedHardwareItem
    {
        public RefreshAttachedHardwareItem(string tileSize, string tileSpacing)
            : base(tileSize, tileSpacing)
        {
        }

        public override bool IsRefreshAttachedHardware => true;
    }
}
