// Plain stand-in for sdpApi1.Generic.GenericController (SDP API): the family a connected
// controller belongs to; a controller that was never enumerated is Unknown.
namespace sdpApi1.Generic
{
    public enum GenericController
    {
        Unknown,
        Hsdac
    }
}
