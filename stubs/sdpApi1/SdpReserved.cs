// Plain stand-in for sdpApi1.SdpReserved (SDP API): the reserved service access of an SDP
// controller, here its flash update. Without a board the update throws SdpApiErrEx; the
// stand-in's unit takes the image from a file that must exist.
namespace sdpApi1
{
    public class SdpReserved
    {
        private readonly SdpBase controller;

        public SdpReserved(SdpBase controller, string accessKey)
        {
            this.controller = controller;
        }

        public int UpdateFlash(string programFilePath, bool reboot, bool reconnect)
        {
            controller.Board();
            StandInUnit.RequireFile(programFilePath);
            return 0;
        }
    }
}
