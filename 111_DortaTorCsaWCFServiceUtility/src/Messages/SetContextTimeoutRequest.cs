/*
 * Request for SetContextTimeout, naming the controller and giving a timeout value as an unsigned
 * integer.
 */
using System.ServiceModel;

namespace DortaTor.Csa.WCFServiceUtility.Messages
{
    [MessageContract]
    public class SetContextTimeoutRequest
    {
        [MessageBodyMember]
        public string ControllerIdentifier { get; set; }        
        [MessageBodyMember]
        public uint Timeout { get; set; }
    }
}
