/*
 * Request body for ConnectToControllerFinder, naming the controller finder to connect to.
 */
using System.ServiceModel;

namespace DortaTor.Csa.WCFServiceUtility.Messages
{
    [MessageContract]
    public class ConnectToControllerFinderRequest
    {
        [MessageBodyMember]
        public string ControllerFinderName { get; set; }
    }
}
