/*
 * Request message whose body carries only a controller identifier string.
 */
using System.ServiceModel;

namespace DortaTor.Csa.WCFServiceUtility.Messages
{
    [MessageContract]
    public class SetControllerRequest
    {
        [MessageBodyMember]
        public string ControllerIdentifier { get; set; }
    }
}
