/*
 * Pairs one unit control on screen with the controller device it shows. As a struct, assigning it
 * copies both references.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.IXNEBEX.Interfaces;
using IXNEBEXDownloader.DeviceConnections;
using System.Windows.Forms;
using DortaTor.Vector.Common;
using DortaTor.IXNEBEX.UI;


namespace IXNEBEXDownloader
{
    public struct ConnectedController
    {
        public IndividualUnitControl Control;
        public IControllerDevice Device;
    }

}
