/*
 * Identifies a board by a fixed resource name. It also holds the controller device it belongs to
 * and a display name that can be changed later.
 */
namespace DortaTor.IXNEBEX.Interfaces
{
    public class EvalBoardRef
    {
        public string ResourceName { get; } = string.Empty;

        public string DisplayName { get; set; } = string.Empty;

        public EvalBoardRef(IControllerDevice ixneBex, string resourceName, string displayName)
        {
            this.IXNEBEX = ixneBex;
            this.ResourceName = resourceName;
            this.DisplayName = displayName;
        }

        public IControllerDevice IXNEBEX { get; }
    }

}
