/*
 * Request for ReadDeviceParameter, wrapping a DeviceParameterTransactionInfo that names the
 * register or attribute to read.
 */
using DortaTor.Csa.IIOWCFServerHelper.IIOInfoObjects;
using System.ServiceModel;

namespace DortaTor.Csa.WCFServiceUtility.Messages
{
    [MessageContract]
    public class ReadDeviceParameterRequest
    {
        [MessageBodyMember]
        public DeviceParameterTransactionInfo TransactionInfo { get; set; }
    }
}
