using DortaTor.IXNEBEX.Interfaces;
using Enumerations = DortaTor.IXNEBEX.Interfaces.Enumerations;
using DortaTor.Vector.Common;

namespace DortaTor.IXNEBEX.EvalBoard.AD9783
{
    /// <summary>
    /// The board panel: the AD9779A panel with I and Q vectors downloaded on the 16-bit LVDS port, I and Q words in
    /// turn, and the unit's frame sync left as it is.
    /// </summary>
    public class UserInterface : AD9779A.UserInterface
    {
        /// <param name="dual">true for the AD9783-DUAL board that a settings file reports (the older RevA); the panel is the same.</param>
        public UserInterface(IControllerDevice ixnebexDevice, string resourceName, bool dual)
            : base(ixnebexDevice, resourceName)
        {
        }

        public override PortConfiguration[] ValidPortConfigurations
        {
            get
            {
                return new PortConfiguration[] { new PortConfiguration() { FileName = "LVDS", DisplayName = "LVDS" } };
            }
        }

        protected override void SetFrameSyncMode(ILvds lvds)
        {
        }

        protected override void DownloadVectors(ILvds lvds, IDataVector vectorI, IDataVector vectorQ)
        {
            // I and Q go out in turn on the one 16-bit port (an empty channel as zeros).
            lvds.LVDSPortWidth = Enumerations.LVDSPortWidth.Bit16;
            lvds.DownloadDataVectorAsync(vectorI, vectorQ);
        }
    }
}
