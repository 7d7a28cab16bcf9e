// Plain stand-in for sdpApi1.SdpReserved (SDP API): the reserved service access of an SDP
// controller, here its flash update. Without a board the update throws SdpApiErrEx.
namespace sdpApi1
{
    public class SdpReserved
    {
        public SdpReserved(SdpBase controller, string accessKey)
        {
        }

        public int UpdateFlash(string programFilePath, bool reboot, bool reconnect)
        {
            throw SdpBase.NotConnected();
        }
    }
}
