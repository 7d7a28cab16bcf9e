/*
 * Names the target of one read or write of a device setting and is used by both
 * ReadDeviceParameterRequest and WriteDeviceParameterRequest. Three flags say whether the target
 * is a register, a device attribute or a channel attribute.
 */
using System.Runtime.Serialization;

namespace DortaTor.Csa.IIOWCFServerHelper.IIOInfoObjects
{
    [DataContract(Name = "DeviceParameterTransactionInfo", Namespace = "DortaTor.Csa.IIOWCFServerHelper")]
    public class DeviceParameterTransactionInfo
    {
        [DataMember(Order = 0)]
        public string AttributeName { get; set; }

        [DataMember(Order = 1)]
        public uint RegisterAddress { get; set; }

        [DataMember(Order = 2)]
        public string DeviceName { get; set; }

        /// <summary>
        /// The three flags are independent booleans, and this type does not require that exactly
        /// one of them is set.
        /// </summary>
        [DataMember(Order = 3)]
        public bool IsRegisterTransaction { get; set; }

        [DataMember(Order = 4)]
        public bool IsDeviceAttribute { get; set; }

        [DataMember(Order = 5)]
        public bool IsChannelAttribute { get; set; }

        [DataMember(Order = 6)]
        public string ChannelName { get; set; }

        [DataMember(Order = 7)]
        public string ValueType { get; set; }

        [DataMember(Order = 8)]
        public string ControllerIdentifier { get; set; }
    }
}
