// Plain stand-in for sdpApi1.IXNEBEX3.Ixnebex3Reserved (SDP API): reserved flash access of an
// IXNEBEX3 controller. Without a board the update throws SdpApiErrEx.
namespace sdpApi1.IXNEBEX3
{
    public class Ixnebex3Reserved : SdpReserved
    {
        public Ixnebex3Reserved(SdpBase controller, string accessKey)
            : base(controller, accessKey)
        {
        }
    }
}
