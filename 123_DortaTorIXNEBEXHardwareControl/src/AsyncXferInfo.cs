/*
 * Pairs a device number with an endpoint; as a struct, it is copied by value.
 */
namespace DortaTor.IXNEBEX.HardwareControl
{
    public struct AsyncXferInfo
    {
        public int devNum;
        public int endpoint;
    }
}
