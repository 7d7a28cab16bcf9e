/*
 * Request for TestTimeForTransfer whose body carries a byte array.
 */
using System.ServiceModel;

namespace DortaTor.Csa.WCFServiceUtility.Messages
{
    [MessageContract]
    public class TestTimeForTransferRequest
    {
        [MessageBodyMember]
        public byte[] TestBytes { get; set; }
    }
}
