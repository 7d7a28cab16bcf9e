/*
 * Reply to RunCapture, carrying the captured bytes, a success flag and the inherited error text.
 */
using System.ServiceModel;

namespace DortaTor.Csa.WCFServiceUtility.Messages
{
    [MessageContract]
    public class RunCaptureResponse : BaseMessageResponse
    {
        [MessageBodyMember]
        public byte[] CaptureResult { get; set; }

        [MessageBodyMember]
        public bool SuccessfullCapture { get; set; }
    }
}
