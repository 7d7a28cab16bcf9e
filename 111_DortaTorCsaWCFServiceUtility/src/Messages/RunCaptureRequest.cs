/*
 * Request for RunCapture; its TransactionInfo member holds the DataCaptureInfo that describes the
 * capture.
 */
using DortaTor.Csa.IIOWCFServerHelper.IIOInfoObjects;
using System.ServiceModel;

namespace DortaTor.Csa.WCFServiceUtility.Messages
{
    [MessageContract]
    public class RunCaptureRequest
    {
        [MessageBodyMember]
        public DataCaptureInfo TransactionInfo { get; set; }
    }
}
