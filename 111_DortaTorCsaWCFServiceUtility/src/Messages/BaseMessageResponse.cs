/*
 * Abstract base for the response messages, giving each of them an ErrorMessage body member.
 */
using System.ServiceModel;

namespace DortaTor.Csa.WCFServiceUtility.Messages
{
    [MessageContract]
    public abstract class BaseMessageResponse
    {
        [MessageBodyMember]
        public string ErrorMessage { get; set; }
    }
}
