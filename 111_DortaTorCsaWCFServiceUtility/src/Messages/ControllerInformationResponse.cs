/*
 * Reply to GetControllerInformation with the controller identifier, its full ContextInfo tree, a
 * connection type string and the inherited error text.
 */
using DortaTor.Csa.WCFServiceUtility.InfoObjects;
using System.ServiceModel;

namespace DortaTor.Csa.WCFServiceUtility.Messages
{
    [MessageContract]
    public class ControllerInformationResponse : BaseMessageResponse
    {
        [MessageBodyMember]
        public string ControllerIdentifier { get; set; }

        [MessageBodyMember]
        public ContextInfo ContextInformation { get; set; }

        [MessageBodyMember]
        public string ConnectionType { get; set; }
    }
}
