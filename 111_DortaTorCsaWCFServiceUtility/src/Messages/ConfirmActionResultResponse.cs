/*
 * Reply that carries only a boolean outcome plus the inherited error text.
 */
using System.ServiceModel;

namespace DortaTor.Csa.WCFServiceUtility.Messages
{
    [MessageContract]
    public class ConfirmActionResultResponse : BaseMessageResponse
    {
        [MessageBodyMember]
        public bool Result { get; set; }
    }
}
