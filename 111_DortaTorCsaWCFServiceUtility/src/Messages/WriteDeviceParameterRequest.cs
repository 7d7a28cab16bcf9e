/*
 * Request for WriteDeviceParameter, holding the DeviceParameterTransactionInfo that names the
 * target and the value to write as an untyped object.
 */
using DortaTor.Csa.IIOWCFServerHelper.IIOInfoObjects;
using System.ServiceModel;

namespace DortaTor.Csa.WCFServiceUtility.Messages
{
    [MessageContract]
    public class WriteDeviceParameterRequest
    {
        [MessageBodyMember]
        public DeviceParameterTransactionInfo TransactionInfo { get; set; }

        [MessageBodyMember]
        public object WriteValue { get; set; }
    }
}
