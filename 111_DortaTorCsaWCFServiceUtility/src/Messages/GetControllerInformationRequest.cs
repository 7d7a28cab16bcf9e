/*
 * Names a controller by identifier and is used as the request for both GetControllerInformation
 * and PollDevice.
 */
using System.ServiceModel;

namespace DortaTor.Csa.WCFServiceUtility.Messages
{
    [MessageContract]
    public class GetControllerInformationRequest
    {
        [MessageBodyMember]
        public string ControllerIdentifier { get; set; }
    }
}
