/*
 * Reply to ReadDeviceParameter, which returns the value it read untyped as object.
 */
using System.ServiceModel;

namespace DortaTor.Csa.WCFServiceUtility.Messages
{
    [MessageContract]
    public class ReadDeviceParameterResponse : BaseMessageResponse
    {
        [MessageBodyMember]
        public object Result { get; set; }
    }
}
