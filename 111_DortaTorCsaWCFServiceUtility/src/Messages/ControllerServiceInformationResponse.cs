/*
 * Reply to ControllerServiceInfomation, giving a service name and its endpoint as strings plus the
 * inherited error text.
 */
using System.ServiceModel;

namespace DortaTor.Csa.WCFServiceUtility.Messages
{
    [MessageContract]
    public class ControllerServiceInformationResponse : BaseMessageResponse
    {
        [MessageBodyMember]
        public string ServiceName { get; set; }

        [MessageBodyMember]
        public string ServiceEndpoint { get; set; }
    }
}
